# Stands in for the sign-in service of the dashboard's users, which is not part of this program:
# it prints a bearer token whose name is the user's GUID (what GetUserGuid reads) with a
# "Username" claim (what the audit columns read), signed with the program's TokenOptions.
# Usage: python3 sign_in_stub.py --user GUID [--username NAME] [--settings src/appsettings.json]
import argparse, base64, hashlib, hmac, json, time

parser = argparse.ArgumentParser()
parser.add_argument("--user", required=True)
parser.add_argument("--username", default="")
parser.add_argument("--settings", default="src/appsettings.json")
args = parser.parse_args()
options = json.load(open(args.settings, encoding="utf-8"))["TokenOptions"]


def part(value):
    raw = value if isinstance(value, bytes) else json.dumps(value).encode()
    return base64.urlsafe_b64encode(raw).rstrip(b"=").decode()


now = int(time.time())
claims = {"http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name": args.user, "Username": args.username or args.user,
          "iss": options["Issuer"], "aud": options["Audience"], "nbf": now, "exp": now + 60 * int(options["AccessTokenExpiration"])}
unsigned = part({"alg": "HS512", "typ": "JWT"}) + "." + part(claims)
signature = hmac.new(options["SecurityKey"].encode(), unsigned.encode(), hashlib.sha512).digest()
print(unsigned + "." + part(signature))

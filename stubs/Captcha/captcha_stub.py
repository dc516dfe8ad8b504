# Stands in for Google reCAPTCHA's verify endpoint (POST /recaptcha/api/siteverify), which the CMS login calls through Captcha:VerifyUrl.
# Like the real one it takes a form-encoded secret and response and answers JSON {"success": bool, ...}.
# It answers success when the secret matches and the response token is one of the accepted tokens.
# Usage: python3 captcha_stub.py [--port 5301] [--secret test-secret] [--token test-token ...]
import argparse, json
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs

parser = argparse.ArgumentParser()
parser.add_argument("--port", type=int, default=5301)
parser.add_argument("--secret", default="test-secret")
parser.add_argument("--token", action="append", default=None)
args = parser.parse_args()
tokens = set(args.token or ["test-token"])


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode()
        form = {k: v[0] for k, v in parse_qs(body).items()}
        errors = []
        if form.get("secret") != args.secret:
            errors.append("invalid-input-secret")
        if not form.get("response"):
            errors.append("missing-input-response")
        elif form["response"] not in tokens:
            errors.append("invalid-input-response")
        reply = json.dumps({"success": not errors, "error-codes": errors}).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(reply)))
        self.end_headers()
        self.wfile.write(reply)

    def log_message(self, *a):
        pass


ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()

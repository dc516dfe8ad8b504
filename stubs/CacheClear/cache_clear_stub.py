# Stands in for the site's page-cache endpoint (GET {BaseConfig:CacheClearUrl}/cache/clear-page-cache?token=&url=), which Page/clear-cache calls.
# It checks the token and answers a CacheResponseModel as JSON: {"Success": bool, "Message": text}.
# Usage: python3 cache_clear_stub.py [--port 5303] [--token cache-token]
import argparse, json
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

parser = argparse.ArgumentParser()
parser.add_argument("--port", type=int, default=5303)
parser.add_argument("--token", default="cache-token")
args = parser.parse_args()


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        query = {k: v[0] for k, v in parse_qs(url.query).items()}
        if url.path != "/cache/clear-page-cache":
            status, reply = 404, {"Success": False, "Message": "Not found"}
        elif query.get("token") != args.token:
            status, reply = 401, {"Success": False, "Message": "Invalid token"}
        elif not query.get("url"):
            status, reply = 400, {"Success": False, "Message": "Missing url"}
        else:
            status, reply = 200, {"Success": True, "Message": "Cache cleared: " + query["url"]}
        body = json.dumps(reply).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *a):
        pass


ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()

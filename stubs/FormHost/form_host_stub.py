# Stands in for the public site's form host (AppSettings:AppSettings), whose GET /api/form/list?typeid=&search= the CMS's Form/data reads.
# It answers the submitted forms of a type as FormResponseDto<FormData> JSON, read from the FRM_FORM and FDT_FORM_DATA tables
# of the CMS store given with --db; search is the JSON {Key, StartDate, EndDate}: Key matches a value, the dates bound FRM_Date.
# Usage: python3 form_host_stub.py [--port 5302] --db cms.db
import argparse, json, sqlite3
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs

parser = argparse.ArgumentParser()
parser.add_argument("--port", type=int, default=5302)
parser.add_argument("--db", required=True)
args = parser.parse_args()


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        if url.path.lower() != "/api/form/list":
            self.send_error(404)
            return
        query = {k.lower(): v[0] for k, v in parse_qs(url.query).items()}
        search = json.loads(query.get("search") or "{}")
        sql = ("SELECT d.FDT_ID, d.FDT_FormID, d.FDT_Name, d.FDT_Value FROM FDT_FORM_DATA d JOIN FRM_FORM f ON f.FRM_ID = d.FDT_FormID"
               " WHERE f.FRM_Type = ?")
        params = [int(query.get("typeid") or 0)]
        if search.get("Key"):
            sql += " AND d.FDT_FormID IN (SELECT FDT_FormID FROM FDT_FORM_DATA WHERE FDT_Value LIKE ?)"
            params.append(f"%{search['Key']}%")
        for field, op in (("StartDate", ">="), ("EndDate", "<=")):
            if search.get(field):
                sql += f" AND date(f.FRM_Date) {op} date(?)"
                params.append(search[field])
        with sqlite3.connect(args.db) as db:
            rows = db.execute(sql + " ORDER BY d.FDT_FormID DESC, d.FDT_ID", params).fetchall()
        datas = [dict(zip(("FDT_ID", "FDT_FormID", "FDT_Name", "FDT_Value"), r)) for r in rows]
        fields = list(dict.fromkeys(d["FDT_Name"] for d in datas))
        reply = json.dumps({"Status": True, "Message": "", "Fields": fields, "TotalCount": len({d["FDT_FormID"] for d in datas}),
                            "Datas": datas}).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(reply)))
        self.end_headers()
        self.wfile.write(reply)

    def log_message(self, *a):
        pass


ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()

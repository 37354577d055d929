#!/usr/bin/env python3
"""Stand-in for the web services the program calls, which cannot be reached from here.

One small HTTP server on 127.0.0.1. It keeps what it receives in its data folder and answers as
the program's code expects:
  POST /v2/observations/   SMART observations (a JSON array, header "apikey"): stored as
                           smart/<apikey>-<n>.json; answers 201 with the number stored.
  GET  /<path>             a file of the data folder (update and alert files).
The program's service addresses are settings whose defaults are the real addresses; a try points
them here, e.g. AppSettings.SmartIntegrateApiUrl = http://127.0.0.1:<port>/v2/observations/.

Usage: server.py [--port N] [--data FOLDER]
"""
import argparse
import json
import os
import re
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class Handler(BaseHTTPRequestHandler):
    data = "."

    def reply(self, status, body, content_type="application/json"):
        payload = body if isinstance(body, bytes) else json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(payload)))
        self.end_headers()
        self.wfile.write(payload)

    def body(self):
        return self.rfile.read(int(self.headers.get("Content-Length") or 0))

    def do_POST(self):
        if self.path.rstrip("/") == "/v2/observations":
            self.smart_observations()
        else:
            self.reply(404, {"error": "no such service"})

    def do_GET(self):
        path = os.path.normpath(os.path.join(self.data, self.path.split("?")[0].lstrip("/")))
        if not path.startswith(os.path.abspath(self.data)) or not os.path.isfile(path):
            self.reply(404, {"error": "not found"})
            return
        with open(path, "rb") as f:
            self.reply(200, f.read(), "application/octet-stream")

    def smart_observations(self):
        key = self.headers.get("apikey", "")
        try:
            observations = json.loads(self.body())
        except ValueError:
            self.reply(400, {"error": "the body is not JSON"})
            return
        if not key or not isinstance(observations, list):
            self.reply(401 if not key else 400, {"error": "an api key and a list of observations are needed"})
            return
        folder = os.path.join(self.data, "smart")
        os.makedirs(folder, exist_ok=True)
        name = re.sub(r"[^A-Za-z0-9_-]", "_", key)
        number = len([f for f in os.listdir(folder) if f.startswith(name + "-")]) + 1
        with open(os.path.join(folder, "%s-%d.json" % (name, number)), "w") as f:
            json.dump(observations, f, indent=1)
        self.reply(201, {"stored": len(observations)})


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8750)
    parser.add_argument("--data", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "data"))
    args = parser.parse_args()
    os.makedirs(args.data, exist_ok=True)
    Handler.data = os.path.abspath(args.data)
    ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()


if __name__ == "__main__":
    main()

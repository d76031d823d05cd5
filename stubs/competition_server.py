#!/usr/bin/env python3
"""Stand-in for the competition web server that EnterCompetition posts the prize-draw entry to: prints the
entry's fields and answers 200. Usage: python3 stubs/competition_server.py [PORT] (default 8000, on 127.0.0.1)."""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs


class Entry(BaseHTTPRequestHandler):
    def do_POST(self):
        fields = parse_qs(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode())
        for key in ("name", "firstname", "email", "date", "fifoCount"):
            print(f"{key}: {fields.get(key, [''])[0]}", flush=True)
        self.send_response(200)
        self.end_headers()
        self.wfile.write(b"OK")


HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8000), Entry).serve_forever()

#!/usr/bin/env python3
# Stand-in for the activation (licence) server, which is not rebuilt here. It refuses every
# activation with 403 and never issues a key. Listens on 127.0.0.1; the port is the first
# argument (default 8099).
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Refuse(BaseHTTPRequestHandler):
    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length", 0)))
        self.send_response(403, "Activation refused")
        self.end_headers()

    do_GET = do_POST


HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8099), Refuse).serve_forever()

#!/usr/bin/env python3
"""Stand-in for the vendor's error report server that MessageViewException.Send() posts to.

Listens on 127.0.0.1 (port from the first argument, 8025 by default, 0 for any free one),
takes the form post, decodes the base64 exception text and records each report as one JSON
line on standard output, then answers 200. Point the program at it as its HTTP proxy, e.g.
http_proxy=http://127.0.0.1:8025 under Mono, or WebRequest.DefaultWebProxy in a test.
"""
import base64
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs


class ReportHandler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("ascii")
        form = parse_qs(body)
        report = {
            "Product": form.get("Product", [""])[0],
            "Exception": base64.b64decode(form.get("Exception", [""])[0]).decode("ascii"),
        }
        print(json.dumps(report), flush=True)
        self.send_response(200)
        self.send_header("Content-Length", "0")
        self.send_header("Connection", "close")
        self.end_headers()

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    server = HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8025), ReportHandler)
    print("listening on 127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()

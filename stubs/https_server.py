"""Stand-in for the HTTPS server that SEND_HTTP_REQUEST reaches: on localhost, with the
self-signed certificate in server.pem (its public part is server.crt, which the build puts beside
the management program). It answers each POST with <Reply Bytes="N" Sha256="..."/>, the length
and the hex SHA-256 of the body it got.
Usage: python3 https_server.py [port]
"""
import hashlib
import os
import ssl
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        reply = ('<Reply Bytes="%d" Sha256="%s"/>' % (len(body), hashlib.sha256(body).hexdigest())).encode()
        self.send_response(200)
        self.send_header("Content-Type", "text/xml")
        self.send_header("Content-Length", str(len(reply)))
        self.send_header("Connection", "close")
        self.end_headers()
        self.wfile.write(reply)


if __name__ == "__main__":
    server = HTTPServer(("localhost", int(sys.argv[1]) if len(sys.argv) > 1 else 8443), Handler)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(os.path.join(os.path.dirname(os.path.abspath(__file__)), "server.pem"))
    server.socket = context.wrap_socket(server.socket, server_side=True)
    server.serve_forever()

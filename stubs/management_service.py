"""Stand-in for the local management service that the proxy setup dialog talks to.

POST /ProxySetup with <ProxyDocument><ProxyRequest ProxyEnable=".." Username=".." Password=".."
IpAddress=".." Port=".."/></ProxyDocument> keeps those settings and answers Status "Success".
POST /ProxyInfo answers the kept settings as child elements of /ProxyDocument/ProxyRequest, or a
ProxyDocument without that node while nothing is kept.
Usage: python3 management_service.py [port]   (the management program's FileUploadLimit key)
"""
import sys
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, HTTPServer

kept = None


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        global kept
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        doc = ET.Element("ProxyDocument")
        if self.path == "/ProxySetup":
            kept = dict(ET.fromstring(body).find("ProxyRequest").attrib)
            node = ET.SubElement(doc, "ProxyRequest")
            ET.SubElement(node, "Status").text = "Success"
            ET.SubElement(node, "Message").text = "Proxy settings kept"
        elif self.path == "/ProxyInfo":
            if kept is not None:
                node = ET.SubElement(doc, "ProxyRequest")
                for name, value in kept.items():
                    ET.SubElement(node, name).text = value
        else:
            self.send_error(404)
            return
        reply = ET.tostring(doc)
        self.send_response(200)
        self.send_header("Content-Type", "text/xml")
        self.send_header("Content-Length", str(len(reply)))
        self.send_header("Connection", "close")
        self.end_headers()
        self.wfile.write(reply)


if __name__ == "__main__":
    HTTPServer(("localhost", int(sys.argv[1]) if len(sys.argv) > 1 else 2672), Handler).serve_forever()

"""Stand-in for the server the launcher starts, which is another program and not in this repository.

runner.py ZONE PORT FOLDER serves HTTP on 127.0.0.1:PORT until it is ended and answers each GET with
a short page naming the zone and database folder it was given.
"""
import html
import http.server
import sys

zone, port, folder = sys.argv[1], int(sys.argv[2]), sys.argv[3]


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        body = f"<html><body><p>Time zone: {html.escape(zone)}</p><p>Database folder: {html.escape(folder)}</p></body></html>".encode()
        self.send_response(200)
        self.send_header("Content-Type", "text/html; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, format, *args):
        print(f"{self.address_string()} {format % args}", flush=True)


server = http.server.ThreadingHTTPServer(("127.0.0.1", port), Handler)
print(f"Serving time zone {zone} on port {port} with database folder {folder}", flush=True)
server.serve_forever()

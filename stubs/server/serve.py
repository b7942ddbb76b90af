#!/usr/bin/env python3
"""Stand-in for the studio's config server, which can't be had here.

A static HTTP server on a free loopback port that the game reaches as its HTTP proxy
(UNITY_WWW_PROXY): each request names a full address, and the file served is
ROOT/<host>/<path> (index.xml for a folder), 404 when there is none. ROOT is the files/ folder
beside this script unless --root names another.

    serve.py [--root DIR] [COMMAND ...]

With a command, runs it with UNITY_WWW_PROXY pointing here and stops when it ends;
without one, prints the proxy address and serves until stopped.
"""
import http.server, os, subprocess, sys, threading, urllib.parse

root = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'files')
args = sys.argv[1:]
if args[:1] == ['--root']:
    root, args = args[1], args[2:]

TYPES = {'.xml': 'text/xml', '.png': 'image/png'}

class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        host = url.hostname or self.headers.get('Host', '').split(':')[0]
        path = os.path.normpath(os.path.join(root, host, urllib.parse.unquote(url.path).lstrip('/')))
        if os.path.isdir(path):
            path = os.path.join(path, 'index.xml')
        if not path.startswith(os.path.abspath(root)) or not os.path.isfile(path):
            self.send_error(404)
            return
        data = open(path, 'rb').read()
        self.send_response(200)
        self.send_header('Content-Type', TYPES.get(os.path.splitext(path)[1], 'application/octet-stream'))
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, *a):
        pass

server = http.server.ThreadingHTTPServer(('127.0.0.1', 0), Handler)
proxy = 'http://127.0.0.1:%d' % server.server_address[1]
if not args:
    print(proxy, flush=True)
    server.serve_forever()
threading.Thread(target=server.serve_forever, daemon=True).start()
sys.exit(subprocess.call(args, env=dict(os.environ, UNITY_WWW_PROXY=proxy)))

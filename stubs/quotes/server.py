#!/usr/bin/env python3
"""Stand-in for the Brimelin.com quote service on 127.0.0.1:8765 (or the port given). quotes.tsv lines:
user who chose it (or none), quote, author. /random: a random quote; /user/NAME: NAME's quote, or 404."""
import http.server, os, random, sys, urllib.parse

with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), 'quotes.tsv'), encoding='utf-8') as f:
    QUOTES = [line.rstrip('\n').split('\t') for line in f if line.strip()]


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        path = urllib.parse.unquote(self.path)
        found = [random.choice(QUOTES)] if path == '/random' else [q for q in QUOTES if '/user/' + q[0] == path]
        if not found:
            return self.send_error(404)
        self.send_response(200)
        self.end_headers()
        self.wfile.write(('document.write("<p><a>%s</a> by <a>%s</a></p>");' % tuple(found[0][1:])).encode())


http.server.ThreadingHTTPServer(('127.0.0.1', int((sys.argv + ['8765'])[1])), Handler).serve_forever()

# Stand-in for Twilio's API: an HTTPS proxy on 127.0.0.1:PORT that serves api.twilio.com itself
# and appends each sent message to LOG. Usage: python3 stubs/twilio.py PORT LOG
import json, ssl, subprocess, sys, tempfile, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs

d = tempfile.mkdtemp()
cert, key = d + '/cert.pem', d + '/key.pem'
subprocess.run(['openssl', 'req', '-x509', '-newkey', 'rsa:2048', '-nodes', '-keyout', key, '-out', cert,
                '-subj', '/CN=api.twilio.com', '-addext', 'subjectAltName=DNS:api.twilio.com'], check=True, capture_output=True)
subprocess.run(['cert-sync', '--user', cert], check=True, capture_output=True)
tls = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
tls.load_cert_chain(cert, key)

class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def do_CONNECT(self):
        self.send_response(200)
        self.end_headers()
        self.connection = tls.wrap_socket(self.connection, server_side=True)
        self.rfile = self.connection.makefile('rb')
        self.wfile = self.connection.makefile('wb', 0)

    def do_POST(self):
        form = parse_qs(self.rfile.read(int(self.headers['Content-Length'])).decode())
        m = {'sid': 'SM' + uuid.uuid4().hex, 'account_sid': self.path.split('/')[3], 'status': 'queued'}
        for k in 'To', 'From', 'Body':
            m[k.lower()] = form.get(k, [''])[0]
        b = json.dumps(m)
        with open(sys.argv[2], 'a') as log:
            log.write(b + '\n')
        self.send_response(201)
        self.send_header('Content-Length', len(b))
        self.end_headers()
        self.wfile.write(b.encode())

ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()

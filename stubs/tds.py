# SQL Server stand-in: TDS on 127.0.0.1:1433 over one shared in-memory SQLite database.
import socketserver, sqlite3, struct

db = sqlite3.connect(':memory:', check_same_thread=False, isolation_level=None)


def b_varchar(s):
    return bytes([len(s)]) + s.encode('utf-16-le')


def done(status, count=0):
    return struct.pack('<BHHQ', 0xFD, status, 0, count)


def run(sql):
    try:
        cur = db.execute(sql)
    except sqlite3.Error as e:
        msg = str(e).encode('utf-16-le')
        body = struct.pack('<IBBH', 50000, 1, 16, len(msg) // 2) + msg + bytes(6)
        return struct.pack('<BH', 0xAA, len(body)) + body + done(0x02)
    if cur.description is None:
        return done(0x10, cur.rowcount) if cur.rowcount >= 0 else done(0)
    out = struct.pack('<BH', 0x81, len(cur.description))
    for column in cur.description:
        out += struct.pack('<IHBH', 0, 1, 0xE7, 8000) + bytes([9, 4, 0xD0, 0, 0x34]) + b_varchar(column[0])
    rows = cur.fetchall()
    for row in rows:
        out += b'\xd1'
        for value in row:
            value = None if value is None else str(value).encode('utf-16-le')
            out += b'\xff\xff' if value is None else struct.pack('<H', len(value)) + value
    return out + done(0x10, len(rows))


class handler(socketserver.StreamRequestHandler):
    def handle(self):
        data = b''
        while head := self.rfile.read(8):
            kind, status, size = struct.unpack('>BBH', head[:4])
            data += self.rfile.read(size - 8)
            if not status & 1:
                continue
            if kind == 0x12:
                out = bytes([0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 10, 0, 0, 0, 0, 0, 2])
            elif kind == 0x10:
                ack = bytes([1, 0x74, 0, 0, 4]) + bytes(5)
                out = struct.pack('<BH', 0xAD, len(ack)) + ack + done(0)
            else:
                out = run(data[struct.unpack('<I', data[:4])[0]:].decode('utf-16-le'))
            for i in range(0, len(out), 4088):
                part = out[i:i + 4088]
                self.wfile.write(struct.pack('>BBHHBB', 4, i + 4088 >= len(out), len(part) + 8, 0, 1, 0) + part)
            data = b''


socketserver.ThreadingTCPServer.allow_reuse_address = True
socketserver.ThreadingTCPServer(('127.0.0.1', 1433), handler).serve_forever()

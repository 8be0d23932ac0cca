#!/usr/bin/env python3
# Stand-in for Microsoft SQL Server (test use only): speaks TDS 7.4 to System.Data.SqlClient and
# stores the data with sqlite3. It understands only the T-SQL this program sends (see README).
import argparse, os, re, socketserver, sqlite3, struct, sys, threading

COLL = bytes.fromhex('0904d00034')  # Latin1_General_CI_AS
PKT = 4096
INTS = {'tinyint': 1, 'smallint': 2, 'int': 4, 'bigint': 8}
VERBS = {'select': 0xC1, 'insert': 0xC3, 'delete': 0xC4, 'update': 0xC5}
TYPES, PROCS, LOCK = {}, {}, threading.Lock()


class SqlError(Exception):
    pass


def mask(s):
    """Same length as s, with quoted text and anything inside parentheses blanked."""
    out, d, q = [], 0, False
    for c in s:
        if c == "'" or q:
            q = q != (c == "'")
            out.append(' ')
            continue
        if c == ')':
            d -= 1
        out.append(c if d == 0 else ' ')
        if c == '(':
            d += 1
    return ''.join(out)


def split(s, sep):
    parts, a = [], 0
    for m in re.finditer(sep, mask(s)):
        parts.append(s[a:m.start()])
        a = m.end()
    return parts + [s[a:]]


def run(db, sql, p, out):
    for st in split(sql, ';'):
        stmt(db, st.strip(), p, out)


def stmt(db, s, p, out):
    while re.match(r'(?i)begin\b', s) and re.search(r'(?i)\bend$', s):
        s = s[5:-3].strip()
    low = mask(s).lower()
    if not s:
        return
    if re.match(r'if\s+(not\s+)?exists\s*\(', low):
        a = low.index('(')
        b = low.index(')', a)
        cond = (db.execute(params(s[a + 1:b]), p).fetchone() is not None) != low.startswith('if not')
        e = re.search(r'\belse\b', low[b:])
        then, other = (s[b + 1:b + e.start()], s[b + e.end():]) if e else (s[b + 1:], '')
        run(db, then if cond else other, p, out)
    elif re.match(r'create\s+table\b', low):
        create_table(db, s)
    elif re.match(r'create\s+proc(edure)?\b', low):
        m = re.match(r'(?i)create\s+proc(?:edure)?\s+\[?(?:dbo\]?\.\[?)?(\w+)\]?', s)
        a = re.search(r'\bas\b', low[m.end():])
        decl = re.findall(r'@(\w+)\s+(\w+)', s[m.end():m.end() + a.start()])
        PROCS[m.group(1).lower()] = (m.group(1), decl, s[m.end() + a.end():])
    elif low.split()[0] in VERBS:
        verb = low.split()[0]
        if verb == 'insert' and not re.match(r'insert\s+into\b', low):
            s = 'insert into' + s[6:]
        if verb == 'delete' and not re.match(r'delete\s+from\b', low):
            s = 'delete from' + s[6:]
        cur = db.execute(params(s), p)
        if verb == 'select':
            t = re.search(r'\bfrom\s+\[?(\w+)', low)
            types = TYPES.get(t.group(1) if t else '', {})
            out.append(('select', [(d[0], types.get(d[0].lower())) for d in cur.description], cur.fetchall()))
        else:
            out.append((verb, cur.rowcount))
    else:
        raise SqlError('The stand-in does not understand: ' + s[:80])


def params(sql):
    """@Name -> @name outside quotes (T-SQL names ignore case; sqlite binds by exact name)."""
    parts = re.split(r"('(?:[^']|'')*')", sql)
    return ''.join(x if i % 2 else re.sub(r'@(\w+)', lambda m: '@' + m.group(1).lower(), x) for i, x in enumerate(parts))


def create_table(db, s):
    m = re.match(r'(?is)create\s+table\s+\[?(\w+)\]?\s*\((.*)\)\s*$', s)
    cols, defs = {}, []
    for c in split(m.group(2), ','):
        cm = re.match(r'(?is)\s*\[?(\w+)\]?\s+(\w+)(?:\s*\(\s*(\w+)\s*\))?(.*)$', c)
        col, typ, size, rest = cm.group(1), cm.group(2).lower(), cm.group(3), cm.group(4).lower()
        cols[col.lower()] = (typ, size)
        if 'identity' in rest:
            defs.append(col + ' integer primary key autoincrement')
            continue
        aff = 'integer' if typ in INTS else 'blob' if 'binary' in typ else 'text collate nocase' if 'char' in typ else ''
        defs.append(' '.join([col, aff, 'not null' if 'not null' in rest else '', 'primary key' if 'primary key' in rest else '']))
    TYPES[m.group(1).lower()] = cols
    db.execute('create table if not exists %s (%s)' % (m.group(1), ', '.join(defs)))


def call(db, name, args, out):
    if name not in PROCS:
        raise SqlError("Could not find stored procedure '%s'." % name)
    proc, decl, body = PROCS[name]
    p = {}
    for n, t in decl:
        if n.lower() not in args:
            raise SqlError("Procedure or function '%s' expects parameter '@%s', which was not supplied." % (proc, n))
        v = args[n.lower()]
        p[n.lower()] = str(v) if v is not None and 'char' in t.lower() and not isinstance(v, str) else v
    run(db, body, p, out)


# ---- TDS ----
def bvar(s):
    b = s.encode('utf-16le')
    return bytes([len(b) // 2]) + b


def usvar(s):
    b = s.encode('utf-16le')
    return struct.pack('<H', len(b) // 2) + b


def done(tok, status, cmd=0, count=0):
    return struct.pack('<BHHQ', tok, status, cmd, count)


def token(t, body):
    return bytes([t]) + struct.pack('<H', len(body)) + body


def error(msg):
    return token(0xAA, struct.pack('<iBB', 50000, 1, 16) + usvar(msg) + bvar('STANDIN') + bvar('') + struct.pack('<i', 1))


def plp(b):
    return b'\xff' * 8 if b is None else struct.pack('<Q', len(b)) + (struct.pack('<I', len(b)) + b if b else b'') + b'\0' * 4


def kind(decl, values):
    if decl:
        n, size = decl
        size = int(size) if size and size.isdigit() else None
        if n in INTS:
            return 'int', INTS[n]
        if 'binary' in n:
            return 'bin', size if size and size <= 8000 else None
        if 'char' in n:
            return 'str', size if size and size <= 4000 else None
    vals = [v for v in values if v is not None]
    if vals and all(isinstance(v, int) for v in vals):
        return 'int', 4 if all(-2 ** 31 <= v < 2 ** 31 for v in vals) else 8
    if vals and isinstance(vals[0], float):
        return 'flt', 8
    return ('bin' if vals and isinstance(vals[0], bytes) else 'str'), None


def meta(k, size):
    if k == 'int':
        return bytes([0x26, size])
    if k == 'flt':
        return b'\x6d\x08'
    t = b'\xe7' if k == 'str' else b'\xa5'
    m = struct.pack('<H', 0xFFFF if size is None else size * (2 if k == 'str' else 1))
    return t + m + (COLL if k == 'str' else b'')


def value(k, size, v):
    if k in ('int', 'flt'):
        if v is None:
            return b'\0'
        return bytes([size]) + (struct.pack('<d', v) if k == 'flt' else int(v).to_bytes(size, 'little', signed=size > 1))
    if v is not None:
        v = str(v).encode('utf-16le') if k == 'str' else v if isinstance(v, bytes) else str(v).encode()
    if size is None:
        return plp(v)
    return b'\xff\xff' if v is None else struct.pack('<H', len(v)) + v


def results(out, tok):
    t = b''
    for r in out:
        if r[0] == 'select':
            cols, rows = r[1], r[2]
            kinds = [kind(d, [row[i] for row in rows]) for i, (_, d) in enumerate(cols)]
            t += b'\x81' + struct.pack('<H', len(cols))
            t += b''.join(struct.pack('<IH', 0, 1) + meta(*k) + bvar(n) for k, (n, _) in zip(kinds, cols))
            t += b''.join(b'\xd1' + b''.join(value(*k, v) for k, v in zip(kinds, row)) for row in rows)
            t += done(tok, 0x11, VERBS['select'], len(rows))
        else:
            t += done(tok, 0x11, VERBS[r[0]], max(r[1], 0))
    return t


def read_param(d, pos):
    n = d[pos]
    name = d[pos + 1:pos + 1 + 2 * n].decode('utf-16le')
    pos += 1 + 2 * n + 1
    t = d[pos]
    pos += 1
    if t in (0x26, 0x68, 0x6D):  # INTN, BITN, FLTN
        ln = d[pos + 1]
        raw = d[pos + 2:pos + 2 + ln]
        pos += 2 + ln
        v = None if not ln else struct.unpack('<f' if ln == 4 else '<d', raw)[0] if t == 0x6D else int.from_bytes(raw, 'little', signed=t == 0x26)
        return name, v, pos
    if t not in (0xE7, 0xA7, 0xEF, 0xAF, 0xA5, 0xAD):
        raise SqlError('The stand-in does not take parameters of TDS type 0x%02X' % t)
    maxlen = struct.unpack_from('<H', d, pos)[0]
    pos += 2 + (5 if t in (0xE7, 0xA7, 0xEF, 0xAF) else 0)
    if maxlen == 0xFFFF:
        total = struct.unpack_from('<Q', d, pos)[0]
        pos += 8
        raw = None if total == 0xFFFFFFFFFFFFFFFF else b''
        while raw is not None:
            ln = struct.unpack_from('<I', d, pos)[0]
            raw += d[pos + 4:pos + 4 + ln]
            pos += 4 + ln
            if not ln:
                break
    else:
        ln = struct.unpack_from('<H', d, pos)[0]
        raw = None if ln == 0xFFFF else d[pos + 2:pos + 2 + ln]
        pos += 2 + (0 if raw is None else ln)
    if raw is not None and t in (0xE7, 0xEF):
        raw = raw.decode('utf-16le')
    elif raw is not None and t in (0xA7, 0xAF):
        raw = raw.decode('cp1252')
    return name, raw, pos


class Handler(socketserver.BaseRequestHandler):
    def recv(self, n):
        b = b''
        while len(b) < n:
            c = self.request.recv(n - len(b))
            if not c:
                raise EOFError
            b += c
        return b

    def send(self, payload):
        chunks = [payload[i:i + PKT - 8] for i in range(0, len(payload), PKT - 8)] or [b'']
        for i, c in enumerate(chunks):
            self.request.sendall(struct.pack('>BBHHBB', 4, int(i == len(chunks) - 1), len(c) + 8, 0, (i + 1) % 256, 0) + c)

    def handle(self):
        try:
            while True:
                data = b''
                while True:
                    h = self.recv(8)
                    data += self.recv(struct.unpack('>H', h[2:4])[0] - 8)
                    if h[1] & 1:
                        break
                self.send(self.answer(h[0], data))
        except (EOFError, ConnectionError):
            pass

    def answer(self, typ, d):
        if typ == 0x12:  # pre-login: version 15.0, encryption not supported, no instance, no MARS
            opts = [(0, bytes([15, 0, 0, 0, 0, 0])), (1, b'\x02'), (2, b'\x00'), (4, b'\x00')]
            at, head, body = 5 * len(opts) + 1, b'', b''
            for o, v in opts:
                head += struct.pack('>BHH', o, at + len(body), len(v))
                body += v
            return head + b'\xff' + body
        if typ == 0x10:  # LOGIN7: any user, password and database
            ib, cch = struct.unpack_from('<HH', d, 68)
            dbname = d[ib:ib + 2 * cch].decode('utf-16le') or 'master'
            ack = b'\x01\x74\x00\x00\x04' + bvar('Microsoft SQL Server') + bytes([15, 0, 0, 0])
            return (token(0xE3, b'\x01' + bvar(dbname) + bvar('master')) + token(0xE3, b'\x07\x05' + COLL + b'\x00')
                    + token(0xAD, ack) + token(0xE3, b'\x04' + bvar(str(PKT)) + bvar(str(PKT))) + done(0xFD, 0))
        if typ == 0x06:  # attention
            return done(0xFD, 0x20)
        rpc, out, tok = typ == 0x03, [], 0xFD
        try:
            if typ not in (0x01, 0x03):
                raise SqlError('The stand-in does not take TDS packets of type 0x%02X' % typ)
            pos = struct.unpack_from('<I', d, 0)[0]  # skip ALL_HEADERS
            with LOCK:
                if not rpc:
                    run(DB, d[pos:].decode('utf-16le'), {}, out)
                else:
                    tok = 0xFF
                    n = struct.unpack_from('<H', d, pos)[0]
                    if n == 0xFFFF:
                        name = {10: 'sp_executesql'}.get(struct.unpack_from('<H', d, pos + 2)[0], '?')
                        pos += 6
                    else:
                        name = re.sub(r'[\[\]]', '', d[pos + 2:pos + 2 + 2 * n].decode('utf-16le')).split('.')[-1].lower()
                        pos += 4 + 2 * n
                    args = []
                    while pos < len(d) and d[pos] not in (0x80, 0xFF):
                        pname, v, pos = read_param(d, pos)
                        args.append((pname.lstrip('@').lower(), v))
                    if name == 'sp_executesql':
                        run(DB, args[0][1], dict(args[2:]), out)
                    else:
                        call(DB, name, dict(args), out)
            tail = struct.pack('<Bi', 0x79, 0) + done(0xFE, 0) if rpc else done(0xFD, 0)
            return results(out, tok) + tail
        except Exception as e:
            return results(out, tok) + error(str(e) or type(e).__name__) + done(0xFE if rpc else 0xFD, 2)


def script(db, path):
    with open(path, encoding='utf-8-sig') as f:
        for batch in re.split(r'(?im)^\s*go\s*$', f.read()):
            run(db, batch, {}, [])


if __name__ == '__main__':
    ap = argparse.ArgumentParser()
    ap.add_argument('--host', default='127.0.0.1')
    ap.add_argument('--port', type=int, default=14330)
    ap.add_argument('--db', default='standin.sqlite')
    ap.add_argument('--schema', default=os.path.join(os.path.dirname(os.path.abspath(__file__)), '../../src/Database/Schema.sql'))
    ap.add_argument('--seed')
    a = ap.parse_args()
    DB = sqlite3.connect(a.db, isolation_level=None, check_same_thread=False)
    script(DB, a.schema)  # creates only the tables that are missing
    if a.seed:
        script(DB, a.seed)
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer.daemon_threads = True
    srv = socketserver.ThreadingTCPServer((a.host, a.port), Handler)
    print('listening on %s:%d' % (a.host, a.port), flush=True)
    srv.serve_forever()

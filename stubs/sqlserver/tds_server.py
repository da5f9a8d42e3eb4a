"""Stand-in for SQL Server, which can't be had here: a small TDS 7.4 server that hands the SQL on
to SQLite. It speaks only what DataAccess makes SqlClient send: PRELOGIN (no encryption),
LOGIN7, SQL batches, RPC calls to sp_executesql with typed parameters, and the transaction
manager's begin, commit and rollback. Logins are not checked.

Usage: python3 tds_server.py HOST PORT DATABASE_FILE
"""
import datetime
import re
import socketserver
import sqlite3
import struct
import sys
import uuid

# Packet types
SQL_BATCH, RPC, TABULAR_RESULT, ATTENTION, TRANSACTION_MANAGER, LOGIN7, PRELOGIN = 1, 3, 4, 6, 14, 16, 18
# Tokens
COLMETADATA, ROW, ERROR, LOGINACK, ENVCHANGE, RETURNSTATUS = 0x81, 0xD1, 0xAA, 0xAD, 0xE3, 0x79
DONE, DONEPROC, DONEINPROC = 0xFD, 0xFE, 0xFF
DONE_MORE, DONE_ERROR, DONE_COUNT, DONE_ATTN = 0x01, 0x02, 0x10, 0x20
# Type codes
INTN, BITN, FLTN, DECIMALN, NUMERICN, MONEYN, DATETIMN, GUIDTYPE = 0x26, 0x68, 0x6D, 0x6A, 0x6C, 0x6E, 0x6F, 0x24
DATENTYPE, TIMENTYPE, DATETIME2NTYPE = 0x28, 0x29, 0x2A
BIGVARBINARY, BIGBINARY, BIGVARCHAR, BIGCHAR, NVARCHAR, NCHAR = 0xA5, 0xAD, 0xA7, 0xAF, 0xE7, 0xEF
# Latin1_General_CI_AS
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])
SP_EXECUTESQL = 10


def b_varchar(text):
	data = text.encode("utf-16-le")
	return bytes([len(text)]) + data


def us_varchar(text):
	return struct.pack("<H", len(text)) + text.encode("utf-16-le")


def token(code, body):
	return bytes([code]) + struct.pack("<H", len(body)) + body


def envchange(kind, new, old):
	return token(ENVCHANGE, bytes([kind]) + new + old)


def done(code, status, command, count):
	return struct.pack("<BHHQ", code, status, command, count)


class Reader:
	"""Reads the little-endian fields of one request's payload in order."""

	def __init__(self, data):
		self.data = data
		self.at = 0

	def take(self, count):
		value = self.data[self.at:self.at + count]
		self.at += count
		return value

	def unpack(self, form):
		return struct.unpack(form, self.take(struct.calcsize(form)))[0]

	def b_varchar(self):
		return self.take(self.unpack("<B") * 2).decode("utf-16-le")

	def skip_all_headers(self):
		self.take(self.unpack("<I") - 4)

	def plp(self):
		if self.unpack("<Q") == 0xFFFFFFFFFFFFFFFF:
			return None
		chunks = []
		while True:
			size = self.unpack("<I")
			if size == 0:
				return b"".join(chunks)
			chunks.append(self.take(size))

	def type_info(self):
		kind = self.unpack("<B")
		if kind in (INTN, BITN, FLTN, MONEYN, DATETIMN, GUIDTYPE):
			return kind, self.unpack("<B"), None
		if kind in (DECIMALN, NUMERICN):
			self.unpack("<B")
			self.unpack("<B")
			return kind, None, self.unpack("<B")
		if kind in (TIMENTYPE, DATETIME2NTYPE):
			return kind, None, self.unpack("<B")
		if kind == DATENTYPE:
			return kind, None, None
		if kind in (BIGVARBINARY, BIGBINARY, BIGVARCHAR, BIGCHAR, NVARCHAR, NCHAR):
			size = self.unpack("<H")
			if kind not in (BIGVARBINARY, BIGBINARY):
				self.take(5)
			return kind, size, None
		raise ValueError("Type 0x%02X is not supported by this stand-in" % kind)

	def value(self, kind, size, scale):
		if kind in (BIGVARBINARY, BIGBINARY, BIGVARCHAR, BIGCHAR, NVARCHAR, NCHAR):
			if size == 0xFFFF:
				data = self.plp()
			else:
				length = self.unpack("<H")
				data = None if length == 0xFFFF else self.take(length)
			if data is None or kind in (BIGVARBINARY, BIGBINARY):
				return data
			return data.decode("utf-16-le" if kind in (NVARCHAR, NCHAR) else "latin-1")
		data = self.take(self.unpack("<B"))
		if not data:
			return None
		if kind == INTN:
			return int.from_bytes(data, "little", signed=True)
		if kind == BITN:
			return data[0]
		if kind == FLTN:
			return struct.unpack("<f" if len(data) == 4 else "<d", data)[0]
		if kind in (DECIMALN, NUMERICN):
			number = int.from_bytes(data[1:], "little") * (1 if data[0] else -1)
			return number if scale == 0 else number / 10 ** scale
		if kind == MONEYN:
			high, low = struct.unpack("<iI", data) if len(data) == 8 else (0, struct.unpack("<i", data)[0])
			return ((high << 32) + low) / 10000
		if kind == GUIDTYPE:
			return str(uuid.UUID(bytes_le=data)).upper()
		if kind == DATETIMN:
			days, ticks = struct.unpack("<iI", data) if len(data) == 8 else struct.unpack("<HH", data)
			moment = datetime.datetime(1900, 1, 1) + datetime.timedelta(days=days)
			moment += datetime.timedelta(milliseconds=round(ticks * 10 / 3)) if len(data) == 8 else datetime.timedelta(minutes=ticks)
			return moment.isoformat(" ", "milliseconds")
		date = time = None
		if kind in (TIMENTYPE, DATETIME2NTYPE):
			time_size = len(data) - (3 if kind == DATETIME2NTYPE else 0)
			units = int.from_bytes(data[:time_size], "little")
			time = datetime.timedelta(microseconds=units * 10 ** (6 - scale) if scale <= 6 else units // 10 ** (scale - 6))
			data = data[time_size:]
		if data:
			date = datetime.date(1, 1, 1) + datetime.timedelta(days=int.from_bytes(data, "little"))
		if date is None:
			return str((datetime.datetime.min + time).time())
		if time is None:
			return date.isoformat()
		return (datetime.datetime.combine(date, datetime.time()) + time).isoformat(" ")


def statements(sql):
	"""Splits a batch into its statements: at semicolons, and where a statement keyword starts a
	new statement without one, as in "INSERT ... VALUES (...) SELECT SCOPE_IDENTITY()"."""
	parts, start, depth = [], 0, 0
	for match in re.finditer(r"'(?:[^']|'')*'|\[[^\]]*\]|--[^\n]*|[();]|\b(SELECT|INSERT|UPDATE|DELETE|CREATE|DROP|ALTER)\b", sql, re.I):
		text = match.group(0)
		if text == "(":
			depth += 1
		elif text == ")":
			depth -= 1
		elif text == ";" and depth == 0:
			parts.append(sql[start:match.start()])
			start = match.end()
		elif match.group(1) and depth == 0 and sql[start:match.start()].strip():
			current = sql[start:match.start()]
			keyword = match.group(1).upper()
			insert_select = re.match(r"\s*INSERT\b", current, re.I) and not re.search(r"\bVALUES\b", current, re.I)
			union = re.search(r"\b(UNION|ALL|EXCEPT|INTERSECT)\s*$", current, re.I)
			if keyword != "SELECT" or not (insert_select or union or re.match(r"\s*CREATE\b", current, re.I)):
				parts.append(current)
				start = match.start()
	parts.append(sql[start:])
	return [part for part in parts if part.strip()]


def translate(sql):
	"""The few T-SQL forms that SQLite writes otherwise."""
	sql = re.sub(r"\bINT(EGER)?\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+NOT\s+NULL)?\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", sql, flags=re.I)
	sql = re.sub(r"\bSCOPE_IDENTITY\s*\(\s*\)", "last_insert_rowid()", sql, flags=re.I)
	return sql


def column_type(values):
	"""TYPE_INFO of a result column, from the values SQLite returned."""
	present = [value for value in values if value is not None]
	if present and all(isinstance(value, int) for value in present):
		size = 4 if all(-2 ** 31 <= value < 2 ** 31 for value in present) else 8
		return bytes([INTN, size])
	if present and all(isinstance(value, (int, float)) for value in present):
		return bytes([FLTN, 8])
	if present and all(isinstance(value, bytes) for value in present):
		return bytes([BIGVARBINARY]) + struct.pack("<H", 8000)
	return bytes([NVARCHAR]) + struct.pack("<H", 0xFFFF) + COLLATION


def column_value(type_info, value):
	kind = type_info[0]
	if kind == INTN:
		return b"\x00" if value is None else bytes([type_info[1]]) + int(value).to_bytes(type_info[1], "little", signed=True)
	if kind == FLTN:
		return b"\x00" if value is None else b"\x08" + struct.pack("<d", value)
	if kind == BIGVARBINARY:
		return b"\xff\xff" if value is None else struct.pack("<H", len(value)) + value
	if value is None:
		return struct.pack("<Q", 0xFFFFFFFFFFFFFFFF)
	data = str(value).encode("utf-16-le")
	return struct.pack("<QI", len(data), len(data)) + data + b"\x00\x00\x00\x00" if data else struct.pack("<QI", 0, 0)


class Connection(socketserver.BaseRequestHandler):
	"""One client connection, with a SQLite connection of its own."""

	def setup(self):
		self.database = sqlite3.connect(self.server.database_file, timeout=10, isolation_level=None)
		self.packet_size = 4096
		self.transaction = 0

	def finish(self):
		self.database.close()

	def receive(self, count):
		data = b""
		while len(data) < count:
			chunk = self.request.recv(count - len(data))
			if not chunk:
				raise EOFError
			data += chunk
		return data

	def read_message(self):
		payload = b""
		while True:
			kind, status, length = struct.unpack(">BBH", self.receive(4))
			self.receive(4)
			payload += self.receive(length - 8)
			if status & 0x01:
				return kind, payload

	def send(self, data, kind=TABULAR_RESULT):
		size = self.packet_size - 8
		for at in range(0, max(len(data), 1), size):
			chunk = data[at:at + size]
			last = at + size >= len(data)
			self.request.sendall(struct.pack(">BBHHBB", kind, 1 if last else 0, len(chunk) + 8, 0, 1, 0) + chunk)

	def handle(self):
		try:
			while True:
				kind, payload = self.read_message()
				if kind == PRELOGIN:
					self.prelogin()
				elif kind == LOGIN7:
					self.login(payload)
				elif kind == SQL_BATCH:
					reader = Reader(payload)
					reader.skip_all_headers()
					self.send(self.run(reader.data[reader.at:].decode("utf-16-le"), {}, DONE)[0])
				elif kind == RPC:
					self.rpc(Reader(payload))
				elif kind == TRANSACTION_MANAGER:
					self.transaction_manager(Reader(payload))
				elif kind == ATTENTION:
					self.send(done(DONE, DONE_ATTN, 0, 0))
		except (EOFError, ConnectionError):
			pass

	def prelogin(self):
		# VERSION, ENCRYPTION (not supported), INSTOPT, MARS
		options = [(0, bytes([11, 0, 0, 0, 0, 0])), (1, b"\x02"), (2, b"\x00"), (4, b"\x00")]
		offset = len(options) * 5 + 1
		head, body = b"", b""
		for number, data in options:
			head += struct.pack(">BHH", number, offset + len(body), len(data))
			body += data
		self.send(head + b"\xff" + body)

	def login(self, payload):
		requested_size = struct.unpack_from("<I", payload, 8)[0]
		database_at, database_length = struct.unpack_from("<HH", payload, 68)
		database = payload[database_at:database_at + database_length * 2].decode("utf-16-le") or "master"
		size = str(requested_size or 4096)
		response = envchange(1, b_varchar(database), b_varchar("master"))
		response += envchange(7, bytes([5]) + COLLATION, b"\x00")
		version = struct.pack(">I", 0x74000004)
		response += token(LOGINACK, b"\x01" + version + b_varchar("TDS stand-in") + bytes([11, 0, 0, 0]))
		response += envchange(4, b_varchar(size), b_varchar("4096"))
		response += done(DONE, 0, 0, 0)
		self.send(response)
		self.packet_size = int(size)

	def rpc(self, reader):
		reader.skip_all_headers()
		name_length = reader.unpack("<H")
		if name_length == 0xFFFF:
			procedure = reader.unpack("<H")
		else:
			procedure = reader.take(name_length * 2).decode("utf-16-le").lower()
		reader.unpack("<H")
		values = []
		while reader.at < len(reader.data):
			name = reader.b_varchar()
			reader.unpack("<B")
			kind, size, scale = reader.type_info()
			values.append((name.lstrip("@"), reader.value(kind, size, scale)))
		if procedure not in (SP_EXECUTESQL, "sp_executesql"):
			self.send(self.error("Only sp_executesql is served by this stand-in.", DONEPROC))
			return
		response, status = self.run(values[0][1], dict(values[2:]), DONEINPROC)
		# The last DONEINPROC is followed by the procedure's return status and DONEPROC.
		last_status = struct.unpack_from("<H", response, len(response) - 12)[0]
		response = response[:-12] + struct.pack("<H", last_status | DONE_MORE) + response[-10:]
		self.send(response + bytes([RETURNSTATUS]) + struct.pack("<i", 0) + done(DONEPROC, status, 0, 0))

	def run(self, sql, parameters, done_token):
		"""Runs each statement of a batch; every one ends with a DONE of its own. Returns the
		tokens and DONE_ERROR when a statement failed."""
		response = b""
		parts = statements(sql)
		for number, statement in enumerate(parts):
			more = DONE_MORE if number < len(parts) - 1 else 0
			try:
				cursor = self.database.execute(translate(statement), parameters)
				if cursor.description is None:
					count = cursor.rowcount
					response += done(done_token, more | (DONE_COUNT if count >= 0 else 0), 0xC3, max(count, 0))
					continue
				rows = cursor.fetchall()
				types = [column_type([row[at] for row in rows]) for at in range(len(cursor.description))]
				response += bytes([COLMETADATA]) + struct.pack("<H", len(types))
				for column, type_info in zip(cursor.description, types):
					response += struct.pack("<IH", 0, 1) + type_info + b_varchar(column[0])
				for row in rows:
					response += bytes([ROW]) + b"".join(column_value(type_info, value) for type_info, value in zip(types, row))
				response += done(done_token, more | DONE_COUNT, 0xC1, len(rows))
			except sqlite3.Error as exception:
				return response + self.error(str(exception), done_token), DONE_ERROR
		return response or done(done_token, 0, 0, 0), 0

	def error(self, message, done_token):
		body = struct.pack("<iBB", 50000, 1, 16) + us_varchar(message) + b_varchar("stand-in") + b_varchar("") + struct.pack("<i", 1)
		return token(ERROR, body) + done(done_token, DONE_ERROR, 0, 0)

	def transaction_manager(self, reader):
		reader.skip_all_headers()
		request = reader.unpack("<H")
		descriptor = struct.pack("<Q", self.transaction)
		if request == 5:
			self.database.execute("BEGIN")
			self.transaction += 1
			response = envchange(8, b"\x08" + struct.pack("<Q", self.transaction), b"\x00")
		else:
			self.database.execute("COMMIT" if request == 7 else "ROLLBACK")
			response = envchange(9 if request == 7 else 10, b"\x00", b"\x08" + descriptor)
		self.send(response + done(DONE, 0, 0, 0))


class Server(socketserver.ThreadingTCPServer):
	allow_reuse_address = True
	daemon_threads = True


if __name__ == "__main__":
	server = Server((sys.argv[1], int(sys.argv[2])), Connection)
	server.database_file = sys.argv[3]
	server.serve_forever()

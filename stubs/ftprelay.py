#!/usr/bin/python3
"""Stand-in for an FTP-level proxy that is told the server with "SITE host[:port]" or
"OPEN host[:port]" (the FtpSite and FtpOpen proxy types), for the tests on this machine; no
Debian package does these. It greets, takes either command, connects to that server, answers
the command with the server's greeting and then relays the control connection both ways.

usage: ftprelay.py PORT
Listens on 127.0.0.1.
"""
import re
import socket
import sys
import threading


def pump(source, target):
    try:
        while True:
            data = source.recv(65536)
            if not data:
                break
            target.sendall(data)
    except OSError:
        pass
    for s in (source, target):
        try:
            s.shutdown(socket.SHUT_RDWR)
        except OSError:
            pass


def read_line(sock):
    """One line, read a byte at a time so that nothing after it is taken from the socket."""
    line = b''
    while not line.endswith(b'\n'):
        byte = sock.recv(1)
        if not byte:
            break
        line += byte
    return line


def read_reply(sock):
    """The lines of one reply, up to the one that starts with its code and a space."""
    first = read_line(sock)
    reply = first
    if first[3:4] == b'-':
        while True:
            line = read_line(sock)
            reply += line
            if not line or line[:4] == first[:3] + b' ':
                break
    return reply


def serve(client):
    client.sendall(b'220 FTP relay ready; send SITE or OPEN host:port.\r\n')
    while True:
        line = read_line(client)
        if not line:
            client.close()
            return
        m = re.match(rb'(?i)(SITE|OPEN) +([^\s:]+)(?::(\d+))?\s*$', line)
        if m:
            break
        client.sendall(b'530 Send SITE or OPEN host:port first.\r\n')
    try:
        server = socket.create_connection((m.group(2).decode(), int(m.group(3) or 21)))
    except OSError as e:
        client.sendall(b'421 Cannot connect: %s\r\n' % str(e).encode())
        client.close()
        return
    client.sendall(read_reply(server))
    threading.Thread(target=pump, args=(server, client), daemon=True).start()
    pump(client, server)


def main():
    listener = socket.socket()
    listener.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    listener.bind(('127.0.0.1', int(sys.argv[1])))
    listener.listen(5)
    while True:
        client, _ = listener.accept()
        threading.Thread(target=serve, args=(client,), daemon=True).start()


if __name__ == '__main__':
    main()

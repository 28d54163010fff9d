#!/usr/bin/python3
"""Stand-in for the Windows FTP server the code is written against, for the tests and tries
on this machine. It hands on to Debian's python3-pyftpdlib and behaves as a Windows host does:
'\\' separates path parts (so "CWD \\" goes to the root), LIST and NLST match wildcards in their
last path part, ASCII mode rewrites no line ends (so SIZE and REST work in it too), and a data
connection that sends and ends before its transfer command is read is kept for that command.

usage: ftpserver.py PORT USER PASSWORD ROOT [--anonymous] [--passive FIRST-LAST]
Listens on 127.0.0.1; --anonymous also lets "anonymous" log in, with full rights on ROOT;
--passive takes the passive data ports from that range, as a Windows host's data port range.
"""
import fnmatch
import glob
import os
import sys

from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.filesystems import AbstractedFS
from pyftpdlib.handlers import BufferedIteratorProducer, DTPHandler, FTPHandler
from pyftpdlib.servers import FTPServer


class WindowsFS(AbstractedFS):
    def ftpnorm(self, ftppath):
        return AbstractedFS.ftpnorm(self, ftppath.replace('\\', '/'))


class WindowsDTPHandler(DTPHandler):
    def readable(self):
        # pyftpdlib closes a data connection that is readable before its transfer command; this
        # one stops watching it until the command turns receiving on.
        if not self.receive and not self._initialized:
            self.modify_ioloop_events(0)
            return False
        return DTPHandler.readable(self)


class WindowsHandler(FTPHandler):
    abstracted_fs = WindowsFS
    dtp_handler = WindowsDTPHandler

    # Every transfer type moves the bytes as they are.
    @property
    def _current_type(self):
        return 'i'

    @_current_type.setter
    def _current_type(self, value):
        pass

    def _match(self, path):
        """The folder and the sorted names in it that the last part of path matches, or None
        when that part has no wildcard."""
        folder, mask = os.path.split(path)
        if not glob.has_magic(mask):
            return None
        return folder, sorted(fnmatch.filter(self.fs.listdir(folder), mask))

    def ftp_LIST(self, path):
        match = self._match(path)
        if match is None:
            return FTPHandler.ftp_LIST(self, path)
        producer = BufferedIteratorProducer(self.fs.format_list(*match))
        self.push_dtp_data(producer, isproducer=True, cmd="LIST")
        return path

    def ftp_NLST(self, path):
        match = self._match(path)
        if match is None:
            return FTPHandler.ftp_NLST(self, path)
        self.push_dtp_data(''.join(n + '\r\n' for n in match[1]).encode('utf8'), cmd="NLST")
        return path


def main():
    port, user, password, root = sys.argv[1:5]
    authorizer = DummyAuthorizer()
    authorizer.add_user(user, password, root, perm='elradfmwMT')
    if '--anonymous' in sys.argv[5:]:
        authorizer.add_anonymous(root, perm='elradfmwMT')
    WindowsHandler.authorizer = authorizer
    if '--passive' in sys.argv[5:]:
        first, last = sys.argv[sys.argv.index('--passive') + 1].split('-')
        WindowsHandler.passive_ports = range(int(first), int(last) + 1)
    FTPServer(('127.0.0.1', int(port)), WindowsHandler).serve_forever()


if __name__ == '__main__':
    main()

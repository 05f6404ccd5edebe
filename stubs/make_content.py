#!/usr/bin/env python3
"""Lays out the resource-server stand-in's folder and a stand-in APK (see README.md).

usage: make_content.py OUT HALL_DLL

OUT/server/Resource/ gets FileVersionPrint.xml and <FileType>/<bundle> files, each bundle a zip of
its assets built from stubs/content/ and the hall DLL; serve OUT/server with
`python3 -m http.server --bind 127.0.0.1`. OUT/client.apk holds, under assets/bin/Data/Resource/,
an older print and files: an older mapping table, the same Chinese localization, and a hall file
the server no longer lists.
"""
import hashlib
import io
import os
import sys
import zipfile

SOURCES = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'content')


def zipped(entries):
    """A zip of (name, bytes) entries, the same bytes on every run."""
    buffer = io.BytesIO()
    with zipfile.ZipFile(buffer, 'w', zipfile.ZIP_DEFLATED) as archive:
        for name, data in entries:
            archive.writestr(zipfile.ZipInfo(name, (2014, 1, 1, 0, 0, 0)), data)
    return buffer.getvalue()


def source(name):
    with open(os.path.join(SOURCES, name), 'rb') as f:
        return (name, f.read())


def version_print(version, files):
    lines = ['<?xml version="1.0" encoding="utf-8"?>', '<FileVersionPrint version="%s">' % version]
    for path, data in files.items():
        lines.append('  <File path="%s" md5="%s" size="%d" />' % (path, hashlib.md5(data).hexdigest(), len(data)))
    lines.append('</FileVersionPrint>\n')
    return '\n'.join(lines).encode('utf-8')


def main(out, hall_dll):
    with open(hall_dll, 'rb') as f:
        hall_dll_bytes = f.read()
    server_files = {
        'Xml\\80000.unity3d': zipped([source('FileMapping.xml')]),
        'Xml\\80002.unity3d': zipped([source('localization_interface_cn.xml')]),
        'Xml\\80003.unity3d': zipped([source('localization_interface_en.xml')]),
        'Dll\\50001.unity3d': zipped([('HallDll.bytes', hall_dll_bytes)]),
        'Hall\\10001.unity3d': zipped([('Hall.prefab', b'')]),
        'BullCatch\\20101.unity3d': zipped([('BullCatch.prefab', b'')]),
    }
    apk_files = {
        'Xml\\80000.unity3d': zipped([('FileMapping.xml', b'<NodeList />')]),
        'Xml\\80002.unity3d': server_files['Xml\\80002.unity3d'],
        'Hall\\10002.unity3d': zipped([('Hall_UIRoot.prefab', b'')]),
    }

    resource = os.path.join(out, 'server', 'Resource')
    for path, data in server_files.items():
        target = os.path.join(resource, *path.split('\\'))
        os.makedirs(os.path.dirname(target), exist_ok=True)
        with open(target, 'wb') as f:
            f.write(data)
    with open(os.path.join(resource, 'FileVersionPrint.xml'), 'wb') as f:
        f.write(version_print('1.0.1', server_files))

    apk_entries = [('assets/bin/Data/Resource/FileVersionPrint.xml', version_print('1.0.0', apk_files))]
    apk_entries += [('assets/bin/Data/Resource/' + path.replace('\\', '/'), data) for path, data in apk_files.items()]
    with open(os.path.join(out, 'client.apk'), 'wb') as f:
        f.write(zipped(apk_entries))


if __name__ == '__main__':
    main(sys.argv[1], sys.argv[2])

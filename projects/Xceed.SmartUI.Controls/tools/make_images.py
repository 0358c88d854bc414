# Writes the two small images 020 loads; no art exists, so plain shapes:
# Resources/CheckMark.ico  16x16, a black tick in its top-left 7x7 corner (recoloured by CreateBitmapMask)
# Resources/DropDownArrow.png  5x3, a black down triangle
import struct, zlib

def ico(path, size, black):
    rows = b''
    for y in range(size - 1, -1, -1):  # bottom-up
        for x in range(size):
            rows += b'\x00\x00\x00\xff' if (x, y) in black else b'\x00\x00\x00\x00'
    mask = b'\x00' * (4 * size)  # AND mask: 16 bits a row padded to 32
    bmp = struct.pack('<IiiHHIIiiII', 40, size, size * 2, 1, 32, 0, len(rows) + len(mask), 0, 0, 0, 0) + rows + mask
    head = struct.pack('<HHH', 0, 1, 1) + struct.pack('<BBBBHHII', size, size, 0, 0, 1, 32, len(bmp), 22)
    open(path, 'wb').write(head + bmp)

def png(path, width, height, black):
    raw = b''.join(b'\x00' + b''.join(b'\x00\x00\x00\xff' if (x, y) in black else b'\x00\x00\x00\x00' for x in range(width)) for y in range(height))
    def chunk(kind, data):
        return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data) & 0xffffffff)
    open(path, 'wb').write(b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', width, height, 8, 6, 0, 0, 0))
                           + chunk(b'IDAT', zlib.compress(raw)) + chunk(b'IEND', b''))

tick = {(0, 2), (0, 3), (0, 4), (1, 3), (1, 4), (1, 5), (2, 4), (2, 5), (2, 6), (3, 3), (3, 4), (3, 5),
        (4, 2), (4, 3), (4, 4), (5, 1), (5, 2), (5, 3), (6, 0), (6, 1), (6, 2)}
ico('Resources/CheckMark.ico', 16, tick)
png('Resources/DropDownArrow.png', 5, 3, {(0, 0), (1, 0), (2, 0), (3, 0), (4, 0), (1, 1), (2, 1), (3, 1), (2, 2)})

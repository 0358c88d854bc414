#!/usr/bin/env python3
"""Writes ../Northwind.xml: the small Northwind-shaped sample data set of the grid samples
(a DataSet XML document with its inline schema; the rows are made up for this project and
the pictures are blank placeholders). Run it again to rebuild the file; the output is fixed."""
import base64, os, random, struct, zlib
from datetime import date, timedelta
from xml.sax.saxutils import escape

random.seed(1971)

def png(w, h, rgb):
    raw = b''.join(b'\x00' + bytes(rgb) * w for _ in range(h))
    def chunk(t, d):
        return struct.pack('>I', len(d)) + t + d + struct.pack('>I', zlib.crc32(t + d) & 0xffffffff)
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 2, 0, 0, 0))
            + chunk(b'IDAT', zlib.compress(raw)) + chunk(b'IEND', b''))

# table -> [(column, xsd type, msdata DataType or None)]
S, I, SH, DEC, F, B, DT, BIN = 'xs:string', 'xs:int', 'xs:short', 'xs:decimal', 'xs:float', 'xs:boolean', 'xs:dateTime', 'xs:base64Binary'
TABLES = [
    ('Categories', [('CategoryID', I), ('CategoryName', S), ('Description', S), ('Picture', BIN)]),
    ('Suppliers', [('SupplierID', I), ('CompanyName', S), ('ContactName', S), ('City', S), ('Country', S), ('Phone', S)]),
    ('Products', [('ProductID', I), ('ProductName', S), ('SupplierID', I), ('CategoryID', I), ('QuantityPerUnit', S),
                  ('UnitPrice', DEC), ('UnitsInStock', SH), ('UnitsOnOrder', SH), ('ReorderLevel', SH), ('Discontinued', B)]),
    ('Customers', [('CustomerID', S), ('CompanyName', S), ('ContactName', S), ('Address', S), ('City', S), ('Country', S)]),
    ('Employees', [('EmployeeID', I), ('LastName', S), ('FirstName', S), ('Title', S), ('Photo', BIN)]),
    ('Shippers', [('ShipperID', I), ('CompanyName', S), ('Phone', S)]),
    ('Orders', [('OrderID', I), ('CustomerID', S), ('EmployeeID', I), ('OrderDate', DT), ('RequiredDate', DT), ('ShippedDate', DT),
                ('ShipVia', I), ('Freight', DEC), ('ShipName', S), ('ShipAddress', S), ('ShipCity', S), ('ShipRegion', S),
                ('ShipPostalCode', S), ('ShipCountry', S)]),
    ('OrderDetails', [('OrderID', I), ('ProductID', I), ('UnitPrice', DEC), ('Quantity', SH), ('Discount', F)]),
]
KEYS = {'Categories': ['CategoryID'], 'Suppliers': ['SupplierID'], 'Products': ['ProductID'], 'Customers': ['CustomerID'],
        'Employees': ['EmployeeID'], 'Shippers': ['ShipperID'], 'Orders': ['OrderID'], 'OrderDetails': ['OrderID', 'ProductID']}
# relation name, parent table, parent column, child table, child column
RELATIONS = [('CategoriesProducts', 'Categories', 'CategoryID', 'Products', 'CategoryID'),
             ('SuppliersProducts', 'Suppliers', 'SupplierID', 'Products', 'SupplierID'),
             ('CustomersOrders', 'Customers', 'CustomerID', 'Orders', 'CustomerID'),
             ('EmployeesOrders', 'Employees', 'EmployeeID', 'Orders', 'EmployeeID'),
             ('ShippersOrders', 'Shippers', 'ShipperID', 'Orders', 'ShipVia'),
             ('OrdersOrderDetails', 'Orders', 'OrderID', 'OrderDetails', 'OrderID'),
             ('ProductsOrderDetails', 'Products', 'ProductID', 'OrderDetails', 'ProductID')]

rows = {t: [] for t, _ in TABLES}
cities = [('Lyon', 'France', '69001'), ('Graz', 'Austria', '8010'), ('Porto', 'Portugal', '4000'), ('Quebec', 'Canada', 'G1K'),
          ('Bergen', 'Norway', '5003'), ('Leeds', 'UK', 'LS1'), ('Denver', 'USA', '80202'), ('Turin', 'Italy', '10121'),
          ('Ghent', 'Belgium', '9000'), ('Aarhus', 'Denmark', '8000'), ('Cork', 'Ireland', 'T12'), ('Bremen', 'Germany', '28195')]
first = ['Alma', 'Bruno', 'Clara', 'Dario', 'Elsa', 'Felix', 'Greta', 'Hugo', 'Ines', 'Jonas', 'Karin', 'Luca']
last = ['Berg', 'Costa', 'Duval', 'Egger', 'Fagan', 'Holm', 'Ianni', 'Jansen', 'Keller', 'Lind', 'Moreau', 'Novak']
colors = [(200, 200, 200), (180, 190, 210), (210, 190, 180), (190, 210, 190), (210, 210, 180), (190, 180, 210),
          (180, 210, 210), (220, 200, 200), (200, 220, 200)]

cats = [('Beverages', 'Soft drinks, coffees, teas'), ('Condiments', 'Sauces, relishes, spreads'),
        ('Confections', 'Desserts, candies, sweet breads'), ('Dairy Products', 'Cheeses'),
        ('Grains/Cereals', 'Breads, crackers, pasta, cereal'), ('Meat/Poultry', 'Prepared meats'),
        ('Produce', 'Dried fruit and bean curd'), ('Seafood', 'Seaweed and fish')]
for i, (n, d) in enumerate(cats, 1):
    rows['Categories'].append([i, n, d, png(32, 32, colors[i])])
for i in range(1, 11):
    c = cities[i % len(cities)]
    rows['Suppliers'].append([i, '%s %s Trading' % (last[i % 12], c[0]), '%s %s' % (first[i % 12], last[(i + 3) % 12]), c[0], c[1],
                              '(%03d) 555-%04d' % (100 + i, 1000 + i)])
goods = ['Tea', 'Coffee', 'Syrup', 'Mustard', 'Relish', 'Fudge', 'Biscuits', 'Cheese', 'Butter', 'Bread', 'Pasta',
         'Sausage', 'Ham', 'Apples', 'Tofu', 'Herring', 'Crab', 'Kelp', 'Lemonade', 'Chutney']
adj = ['Alpine', 'Golden', 'Harbour', 'Rustic', 'Valley', 'Northern']
for i in range(1, 41):
    g = goods[(i - 1) % len(goods)]
    cat = [1, 1, 2, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 8, 1, 2][(i - 1) % 20]
    rows['Products'].append([i, '%s %s' % (adj[(i - 1) // len(goods) * 3 % 6 + (i % 3)], g), (i * 7) % 10 + 1, cat,
                             '%d boxes x %d units' % (random.randint(6, 24), random.randint(1, 12)),
                             '%.2f' % (random.randint(250, 9000) / 100.0), random.randint(0, 120), random.choice([0, 0, 10, 20, 40]),
                             random.choice([0, 5, 10, 15, 25]), 'true' if i % 9 == 0 else 'false'])
for i in range(15):
    c = cities[i % len(cities)]
    cid = (last[i % 12][:3] + first[(i * 5 + i // 12) % 12][:2]).upper()
    rows['Customers'].append([cid, '%s %s Market' % (c[0], ['Corner', 'Fine Foods', 'Deli', 'Grocers'][i % 4]),
                              '%s %s' % (first[(i * 5) % 12], last[i % 12]), '%d Main Street' % (10 + i * 3), c[0], c[1]])
titles = ['Sales Representative', 'Sales Manager', 'Inside Sales Coordinator']
for i in range(1, 10):
    rows['Employees'].append([i, last[(i * 7) % 12], first[(i * 5) % 12], titles[i % 3], png(48, 48, colors[i - 1])])
for i, n in enumerate(['Swift Parcel', 'Harbour Freight', 'Blue Line Express'], 1):
    rows['Shippers'].append([i, n, '(503) 555-%04d' % (9830 + i)])
d0 = date(2024, 7, 4)
prices = {p[0]: p[5] for p in rows['Products']}
for k in range(60):
    oid = 10248 + k
    cust = rows['Customers'][(k * 7) % 15]
    od = d0 + timedelta(days=k * 3)
    shipped = '' if k % 13 == 12 else (od + timedelta(days=random.randint(2, 12))).isoformat() + 'T00:00:00'
    region = 'CO' if cust[5] == 'USA' else ''
    postal = [c for c in cities if c[0] == cust[4]][0][2]
    rows['Orders'].append([oid, cust[0], k % 9 + 1, od.isoformat() + 'T00:00:00', (od + timedelta(days=28)).isoformat() + 'T00:00:00',
                           shipped, [1, 2, 3, 1, 2][k % 5], '%.2f' % (random.randint(100, 20000) / 100.0), cust[1], cust[3], cust[4],
                           region, postal, cust[5]])
    for p in random.sample(range(1, 41), 1 + k % 4):
        rows['OrderDetails'].append([oid, p, prices[p], random.randint(1, 60), random.choice(['0', '0', '0.05', '0.1', '0.15'])])

for t, _ in TABLES:
    keys = [tuple(r[[c for c, _ in dict(TABLES)[t]].index(k)] for k in KEYS[t]) for r in rows[t]]
    assert len(keys) == len(set(keys)), t

def schema():
    out = ['  <xs:schema id="Northwind" xmlns="" xmlns:xs="http://www.w3.org/2001/XMLSchema" xmlns:msdata="urn:schemas-microsoft-com:xml-msdata">',
           '    <xs:element name="Northwind" msdata:IsDataSet="true" msdata:UseCurrentLocale="true">',
           '      <xs:complexType>', '        <xs:choice minOccurs="0" maxOccurs="unbounded">']
    for t, cols in TABLES:
        out += ['          <xs:element name="%s">' % t, '            <xs:complexType>', '              <xs:sequence>']
        for c, ty in cols:
            opt = '' if c in KEYS[t] else ' minOccurs="0"'
            if KEYS[t] == [c] and ty == I:
                opt = ' msdata:AutoIncrement="true"'
            out.append('                <xs:element name="%s" type="%s"%s />' % (c, ty, opt))
        out += ['              </xs:sequence>', '            </xs:complexType>', '          </xs:element>']
    out += ['        </xs:choice>', '      </xs:complexType>']
    for t, _ in TABLES:
        out.append('      <xs:unique name="%s_PK" msdata:PrimaryKey="true">' % t)
        out.append('        <xs:selector xpath=".//%s" />' % t)
        out += ['        <xs:field xpath="%s" />' % k for k in KEYS[t]]
        out.append('      </xs:unique>')
    for n, pt, pc, ct, cc in RELATIONS:
        out += ['      <xs:keyref name="%s" refer="%s_PK">' % (n, pt), '        <xs:selector xpath=".//%s" />' % ct,
                '        <xs:field xpath="%s" />' % cc, '      </xs:keyref>']
    out += ['    </xs:element>', '  </xs:schema>']
    return out

lines = ['<?xml version="1.0" standalone="yes"?>', '<Northwind>'] + schema()
for t, cols in TABLES:
    for r in rows[t]:
        lines.append('  <%s>' % t)
        for (c, ty), v in zip(cols, r):
            if v == '' or v is None:
                continue
            if isinstance(v, bytes):
                v = base64.b64encode(v).decode()
            lines.append('    <%s>%s</%s>' % (c, escape(str(v)), c))
        lines.append('  </%s>' % t)
lines.append('</Northwind>')
with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', 'Northwind.xml'), 'w', newline='\n') as f:
    f.write('\n'.join(lines) + '\n')

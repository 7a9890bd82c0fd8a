#!/usr/bin/env python3
"""Writes src/Resource.Generated.designer.cs, the part of the Raldalia.Droid.Resource designer
class that aapt would generate for the resources in this folder (it stands in for the aapt
build step).

Every resource found here (layout, drawable, mipmap and anim files, @+id/ names in layouts,
values/*.xml entries, declare-styleable attributes) gets one constant. Names that the existing
designer pieces in src/ already define keep their value there and are skipped. New values
continue each class's 0x7fTTnnnn range; classes new to the designer get a type byte no existing
piece uses. The numeric ids hard-coded in the code (Setup.cs, SearchResultsView.cs,
MainMenuView.cs, ConfirmMobileNumberView.cs) are kept. Styleable arrays that an existing piece
assigns but nobody declares get their field declaration here.

Usage: python3 generate_resource_ids.py   (run from anywhere; paths are relative to this file)
"""
import os
import re
import sys
import xml.etree.ElementTree as ET

HERE = os.path.dirname(os.path.abspath(__file__))
SRC = os.path.join(HERE, '..', 'src')
OUT_NAME = 'Resource.Generated.designer.cs'

# folder or values tag -> nested class of Resource
FOLDERS = {'layout': 'Layout', 'drawable': 'Drawable', 'mipmap': 'Mipmap', 'anim': 'Animation',
           'animator': 'Animator', 'font': 'Font', 'raw': 'Raw', 'xml': 'Xml', 'menu': 'Menu',
           'interpolator': 'Interpolator'}
VALUES = {'string': 'String', 'color': 'Color', 'integer': 'Integer', 'dimen': 'Dimension',
          'bool': 'Boolean', 'style': 'Style', 'array': 'Array', 'string-array': 'Array',
          'integer-array': 'Array'}
# type byte for a class that no existing piece uses yet (aapt's usual order)
PREFERRED_TYPE = {'Attribute': 0x01, 'Drawable': 0x02, 'Mipmap': 0x03, 'Layout': 0x04, 'Animation': 0x05,
                  'Boolean': 0x06, 'Color': 0x08, 'Array': 0x09, 'Style': 0x0e, 'Font': 0x0f, 'Raw': 0x10,
                  'Xml': 0x11, 'Menu': 0x12, 'Animator': 0x13, 'Interpolator': 0x07, 'Id': 0x0d,
                  'Integer': 0x0b, 'Dimension': 0x0a, 'String': 0x0c}
# values hard-coded in the code: they must come out unchanged
REQUIRED = {('Layout', 'layout_auth'): 2130968722, ('Id', 'toolbar'): 2131558597,
            ('Id', 'webview'): 2131558598, ('Id', 'searchContainer'): 2131558633,
            ('Id', 'menuContainer'): 2131558634, ('Id', 'popupOverlay'): 2131558635,
            ('Drawable', 'ic_arrow_back_24dp'): 2130837688}
# hard-coded values that no existing piece names: the name chosen for each
FIXED = {('Drawable', 'ic_arrow_back_24dp'): 0x7f0200b8}


def read_existing():
    """Constants (class -> name -> value), declared names, partial classes and the Styleable
    arrays assigned (name -> length) in the existing designer pieces."""
    consts, declared, partial, assigned, attr_ids = {}, {}, set(), {}, set()
    for fn in sorted(os.listdir(SRC)):
        if not re.match(r'Resource.*\.cs$', fn) or fn == OUT_NAME:
            continue
        cls = None
        for line in open(os.path.join(SRC, fn), encoding='utf-8-sig'):
            m = re.match(r'\s*public\s+(partial\s+)?class\s+(\w+)', line)
            if m:
                cls = m.group(2) if m.group(2) != 'Resource' else None
                if cls and m.group(1):
                    partial.add(cls)
                continue
            m = re.match(r'\s*public\s+(?:const|static)\s+[\w\[\]]+\s+(\w+)\s*(?:=\s*(\d+))?\s*;', line)
            if m and cls:
                declared.setdefault(cls, set()).add(m.group(1))
                if m.group(2):
                    consts.setdefault(cls, {})[m.group(1)] = int(m.group(2))
                continue
            m = re.match(r'\s*(\w+)\s*=\s*new\s+int\[\]\s*\{([^}]*)\}', line)
            if m and cls == 'Styleable':
                ids = [int(x) for x in m.group(2).split(',') if x.strip()]
                assigned[m.group(1)] = len(ids)
                attr_ids.update(i for i in ids if i >> 24 == 0x7f)
    return consts, declared, partial, assigned, attr_ids


def read_resources():
    """Resource names per class, plus declare-styleable attribute lists in file order."""
    found, styleables = {}, {}

    def add(cls, name):
        found.setdefault(cls, set()).add(name)

    for folder in sorted(os.listdir(HERE)):
        path = os.path.join(HERE, folder)
        base = folder.split('-')[0]
        if not os.path.isdir(path):
            continue
        for fn in sorted(os.listdir(path)):
            stem = os.path.splitext(fn)[0]
            full = os.path.join(path, fn)
            if base in FOLDERS:
                add(FOLDERS[base], stem)
            if base == 'layout':
                for name in re.findall(r'@\+id/(\w+)', open(full, encoding='utf-8').read()):
                    add('Id', name)
            if base == 'values':
                for el in ET.parse(full).getroot():
                    name = el.get('name')
                    if el.tag in VALUES:
                        add(VALUES[el.tag], name.replace('.', '_'))
                    elif el.tag == 'item' and el.get('type') == 'id':
                        add('Id', name)
                    elif el.tag == 'declare-styleable':
                        styleables[name] = [a.get('name') for a in el if a.tag == 'attr']
    return found, styleables


def main():
    consts, declared, partial, assigned, attr_ids = read_existing()
    found, styleables = read_resources()
    used_types = {v >> 16 & 0xff: c for c, d in consts.items() for v in d.values()}
    used_types.update({i >> 16 & 0xff: 'Attribute' for i in attr_ids})
    out = {}
    for cls in sorted(found):
        existing = consts.get(cls, {})
        types = {v >> 16 & 0xff for v in existing.values()}
        if len(types) > 1:
            sys.exit('class %s spans several type bytes' % cls)
        tbyte = types.pop() if types else PREFERRED_TYPE.get(cls)
        if tbyte is None or used_types.get(tbyte, cls) != cls:
            sys.exit('no free type byte for %s' % cls)
        used_types[tbyte] = cls
        taken = set(existing.values()) | {v for (c, _), v in FIXED.items() if c == cls}
        nxt = max([v for v in taken] + [(0x7f << 24 | tbyte << 16) - 1]) + 1
        for name in sorted(found[cls]):
            if name in declared.get(cls, ()):
                continue
            value = FIXED.get((cls, name))
            if value is None:
                value = nxt
                nxt += 1
            out.setdefault(cls, []).append((name, value))
    for (cls, name), value in REQUIRED.items():
        have = consts.get(cls, {}).get(name, dict(out.get(cls, [])).get(name))
        if have != value:
            sys.exit('%s.%s must be %d, is %s' % (cls, name, value, have))
        if name not in found.get(cls, ()):
            sys.exit('%s.%s is hard-coded in the code but has no resource' % (cls, name))
    all_values = [v for d in consts.values() for v in d.values()] + [v for l in out.values() for _, v in l]
    if len(all_values) != len(set(all_values)):
        sys.exit('duplicate resource values')

    # Styleable: declarations for arrays assigned but never declared, new arrays, index constants
    sty = []
    for name in sorted(assigned):
        if name not in declared.get('Styleable', ()):
            sty.append('public static int[] %s;' % name)
    next_attr = max(attr_ids | {0x7f010000}) + 1
    for name, attrs in sorted(styleables.items()):
        if name in assigned:
            if len(attrs) > assigned[name]:
                sys.exit('declare-styleable %s has more attrs than its array' % name)
        else:
            ids = list(range(next_attr, next_attr + len(attrs)))
            next_attr += len(attrs)
            sty.append('public static int[] %s = new int[] { %s };' % (name, ', '.join('0x%08x' % i for i in ids)))
        for i, attr in enumerate(attrs):
            if '%s_%s' % (name, attr) not in declared.get('Styleable', ()):
                sty.append('public const int %s_%s = %d;' % (name, attr, i))

    lines = ['// Generated by Resources/generate_resource_ids.py: stands in for the aapt-generated part of the',
             '// Resource designer class for the resources in Resources/ (do not edit; rerun the script).',
             '#pragma warning disable 1591', '', 'namespace Raldalia.Droid', '{',
             '    public partial class Resource', '    {']
    blocks = [(cls, ['public const int %s = 0x%08x;' % nv for nv in out[cls]]) for cls in sorted(out)]
    if sty:
        blocks.append(('Styleable', sty))
    for i, (cls, members) in enumerate(blocks):
        lines += ['        public partial class %s' % cls, '        {']
        lines += ['            ' + m for m in members]
        lines += ['        }'] + ([''] if i < len(blocks) - 1 else [])
    lines += ['    }', '}', '']
    with open(os.path.join(SRC, OUT_NAME), 'w', encoding='utf-8', newline='\n') as f:
        f.write('\n'.join(lines))
    must_be_partial = sorted(c for c, _ in blocks if c in declared and c not in partial)
    print('%s: %s; existing classes to mark partial: %s' % (
        OUT_NAME, ', '.join('%s %d' % (c, len(m)) for c, m in blocks), ', '.join(must_be_partial) or 'none'))


if __name__ == '__main__':
    main()

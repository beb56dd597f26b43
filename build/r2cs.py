#!/usr/bin/env python3
"""Turns the R.java that aapt writes into the C# partial class Resource of a project.

usage: r2cs.py AAPT_OUTPUT_DIR NAMESPACE OUT_FILE
Each resource kind (string, layout, id, drawable, ...) becomes a nested partial class with one
const int per resource, with the id aapt gave it.
"""
import pathlib, re, sys

KINDS = {'attr': 'Attribute', 'dimen': 'Dimension'}

def main(src, namespace, out):
    java = next(pathlib.Path(src).rglob('R.java')).read_text()
    lines = ['// Made at build time by build/r2cs.py from the R.java that aapt makes of Resources/.',
             f'namespace {namespace}', '{', '    public partial class Resource', '    {']
    for kind, body in re.findall(r'public static final class (\w+) \{(.*?)\n    \}', java, re.S):
        if kind == 'styleable':
            continue
        fields = re.findall(r'public static final int (\w+)=(0x[0-9a-f]+);', body)
        name = KINDS.get(kind, kind[0].upper() + kind[1:])
        lines += [f'        public partial class {name}', '        {']
        lines += [f'            public const int {field} = {value};' for field, value in fields]
        lines += ['        }']
    lines += ['    }', '}', '']
    pathlib.Path(out).write_text('\n'.join(lines))

if __name__ == '__main__':
    main(*sys.argv[1:4])

// Stand-in for the IDE's target service (Teltarex.VsIde.AvrStudio.Services.TargetService): the
// debug tools the package names (the simulator and AVR ONE!) and their line-number service, which
// lists the source files an object file records, read from an ELF file's DWARF line tables
// (versions 2-5).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ELFSharp.ELF;
using ELFSharp.ELF.Sections;
using Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services;

namespace Teltarex.VsIde.AvrStudio.Services.TargetService
{
    /// <summary>Service type of the target service.</summary>
    public class STargetService
    {
    }

    public interface ITargetService
    {
        List<KnownTool> GetTools();
    }

    public class TargetService : ITargetService
    {
        public List<KnownTool> GetTools()
        {
            return new List<KnownTool>
            {
                new KnownTool(new ToolInfo(Teltarex.Studio.Services.Tool.ToolName.Simulator)),
                new KnownTool(new ToolInfo(Teltarex.Studio.Services.Tool.ToolName.AvrOneBang))
            };
        }
    }
}

namespace Teltarex.VsIde.AvrStudio.Services.TargetService.TCF.Services
{
    public class ObjectFileInfo
    {
        public string FileName { get; set; }
    }

    public class ToolInfo
    {
        public ToolInfo(string type)
        {
            Type = type;
        }

        public string Type { get; private set; }
    }

    public class KnownTool
    {
        public KnownTool(ToolInfo toolInfo)
        {
            ToolInfo = toolInfo;
        }

        public ToolInfo ToolInfo { get; private set; }

        public LineNumberService GetLineNumberService()
        {
            return new LineNumberService();
        }
    }

    /// <summary>Lists the source files recorded in an ELF file's DWARF .debug_line file tables.</summary>
    public class LineNumberService
    {
        public void GetObjectFileInfo(string objectFilePath, out List<ObjectFileInfo> objectFileInfo)
        {
            objectFileInfo = new List<ObjectFileInfo>();
            using (IELF elf = ELFReader.Load(objectFilePath))
            {
                byte[] lines = Contents(elf, ".debug_line");
                if (lines == null)
                {
                    return;
                }
                byte[] lineStrings = Contents(elf, ".debug_line_str");
                byte[] strings = Contents(elf, ".debug_str");
                Dictionary<long, string> compDirs = ReadCompilationDirectories(Contents(elf, ".debug_info"), Contents(elf, ".debug_abbrev"), strings);
                var seen = new HashSet<string>();
                var reader = new DwarfReader(lines);
                while (reader.Position < lines.Length)
                {
                    long unitOffset = reader.Position;
                    bool is64;
                    long end = reader.ReadUnitLength(out is64);
                    int version = reader.ReadUInt16();
                    if (version < 2 || version > 5)
                    {
                        reader.Position = end;
                        continue;
                    }
                    reader.Position += version >= 5 ? 2 : 0; // address_size, segment_selector_size
                    reader.ReadOffset(is64); // header_length
                    reader.Position += version >= 4 ? 5 : 4; // instruction lengths, is_stmt, line_base, line_range
                    int opcodeBase = reader.ReadByte();
                    reader.Position += opcodeBase - 1;

                    // Directories by the index the file entries give; from version 5 on, directory 0
                    // is the compilation directory itself.
                    List<string> dirs;
                    List<KeyValuePair<long, string>> files;
                    if (version >= 5)
                    {
                        dirs = reader.ReadEntryTable(is64, lineStrings, strings).Select(entry => entry.Value).ToList();
                        files = reader.ReadEntryTable(is64, lineStrings, strings);
                    }
                    else
                    {
                        string compDir;
                        compDirs.TryGetValue(unitOffset, out compDir);
                        dirs = new List<string> { compDir ?? string.Empty };
                        for (string dir = reader.ReadString(); dir.Length > 0; dir = reader.ReadString())
                        {
                            dirs.Add(dir);
                        }
                        files = new List<KeyValuePair<long, string>>();
                        for (string name = reader.ReadString(); name.Length > 0; name = reader.ReadString())
                        {
                            files.Add(new KeyValuePair<long, string>(reader.ReadULeb128(), name));
                            reader.ReadULeb128(); // modification time
                            reader.ReadULeb128(); // length
                        }
                    }
                    foreach (KeyValuePair<long, string> file in files)
                    {
                        string dir = file.Key > 0 && file.Key < dirs.Count ? Path.Combine(dirs[0], dirs[(int)file.Key]) : dirs[0];
                        string path = Path.Combine(dir, file.Value);
                        if (seen.Add(path))
                        {
                            objectFileInfo.Add(new ObjectFileInfo { FileName = path });
                        }
                    }
                    reader.Position = end;
                }
            }
        }

        private static byte[] Contents(IELF elf, string name)
        {
            ISection section;
            return elf.TryGetSection(name, out section) ? section.GetContents() : null;
        }

        /// <summary>Maps each compilation unit's line table offset (DW_AT_stmt_list) to its DW_AT_comp_dir.</summary>
        private static Dictionary<long, string> ReadCompilationDirectories(byte[] info, byte[] abbrev, byte[] strings)
        {
            var result = new Dictionary<long, string>();
            if (info == null || abbrev == null)
            {
                return result;
            }
            var reader = new DwarfReader(info);
            while (reader.Position < info.Length)
            {
                bool is64;
                long end = reader.ReadUnitLength(out is64);
                int version = reader.ReadUInt16();
                if (version < 2 || version > 4)
                {
                    // A version 5 line table names its compilation directory itself.
                    reader.Position = end;
                    continue;
                }
                long abbrevOffset = reader.ReadOffset(is64);
                int addressSize = reader.ReadByte();
                long code = reader.ReadULeb128();
                var abbrevReader = new DwarfReader(abbrev) { Position = abbrevOffset };
                while (abbrevReader.ReadULeb128() != code)
                {
                    abbrevReader.ReadULeb128(); // tag
                    abbrevReader.ReadByte(); // children
                    while (abbrevReader.ReadULeb128() != 0 | abbrevReader.ReadULeb128() != 0)
                    {
                    }
                }
                abbrevReader.ReadULeb128();
                abbrevReader.ReadByte();
                long stmtList = -1;
                string compDir = null;
                for (long attribute = abbrevReader.ReadULeb128(), form = abbrevReader.ReadULeb128(); attribute != 0 || form != 0; attribute = abbrevReader.ReadULeb128(), form = abbrevReader.ReadULeb128())
                {
                    object value = reader.ReadForm(form, is64, addressSize, version);
                    if (attribute == 0x10)
                    {
                        stmtList = Convert.ToInt64(value);
                    }
                    else if (attribute == 0x1b)
                    {
                        compDir = DwarfReader.StringValue(form, value, strings, null);
                    }
                }
                if (stmtList >= 0)
                {
                    result[stmtList] = compDir;
                }
                reader.Position = end;
            }
            return result;
        }
    }

    /// <summary>Little-endian reader of DWARF section data.</summary>
    internal class DwarfReader
    {
        private readonly byte[] data;

        public DwarfReader(byte[] data)
        {
            this.data = data;
        }

        public long Position { get; set; }

        public int ReadByte()
        {
            return data[Position++];
        }

        public int ReadUInt16()
        {
            return ReadByte() | (ReadByte() << 8);
        }

        public long ReadFixed(int size)
        {
            long value = 0;
            for (int i = 0; i < size; i++)
            {
                value |= (long)ReadByte() << (8 * i);
            }
            return value;
        }

        public long ReadOffset(bool is64)
        {
            return ReadFixed(is64 ? 8 : 4);
        }

        /// <summary>Reads a unit's length and returns where the unit ends.</summary>
        public long ReadUnitLength(out bool is64)
        {
            long length = ReadFixed(4);
            is64 = length == 0xffffffffL;
            if (is64)
            {
                length = ReadFixed(8);
            }
            return Position + length;
        }

        public long ReadULeb128()
        {
            long value = 0;
            int shift = 0;
            int b;
            do
            {
                b = ReadByte();
                value |= (long)(b & 0x7f) << shift;
                shift += 7;
            }
            while ((b & 0x80) != 0);
            return value;
        }

        public string ReadString()
        {
            long start = Position;
            while (data[Position] != 0)
            {
                Position++;
            }
            return Encoding.UTF8.GetString(data, (int)start, (int)(Position++ - start));
        }

        /// <summary>
        /// Reads a version 5 directory or file table: its entry formats, then its entries, each as
        /// its directory index and path.
        /// </summary>
        public List<KeyValuePair<long, string>> ReadEntryTable(bool is64, byte[] lineStrings, byte[] strings)
        {
            var formats = new List<long[]>();
            for (int count = ReadByte(); count > 0; count--)
            {
                formats.Add(new[] { ReadULeb128(), ReadULeb128() });
            }
            var entries = new List<KeyValuePair<long, string>>();
            for (long count = ReadULeb128(); count > 0; count--)
            {
                long dirIndex = 0;
                string path = null;
                foreach (long[] format in formats)
                {
                    object value = ReadForm(format[1], is64, 0, 5);
                    if (format[0] == 1) // DW_LNCT_path
                    {
                        path = StringValue(format[1], value, strings, lineStrings);
                    }
                    else if (format[0] == 2) // DW_LNCT_directory_index
                    {
                        dirIndex = Convert.ToInt64(value);
                    }
                }
                entries.Add(new KeyValuePair<long, string>(dirIndex, path));
            }
            return entries;
        }

        /// <summary>
        /// A string value's text: inline, or at its offset into .debug_str (strp) or
        /// .debug_line_str (line_strp).
        /// </summary>
        public static string StringValue(long form, object value, byte[] strings, byte[] lineStrings)
        {
            byte[] table = form == 0x0e ? strings : form == 0x1f ? lineStrings : null;
            return table != null ? new DwarfReader(table) { Position = Convert.ToInt64(value) }.ReadString() : value as string;
        }

        /// <summary>Reads an attribute value of the given form: a number, a string or skipped bytes.</summary>
        public object ReadForm(long form, bool is64, int addressSize, int version)
        {
            switch (form)
            {
                case 0x01: return ReadFixed(addressSize);
                case 0x03: Position += ReadUInt16(); return null;
                case 0x04: Position += ReadFixed(4); return null;
                case 0x05: return (long)ReadUInt16();
                case 0x06: return ReadFixed(4);
                case 0x07: return ReadFixed(8);
                case 0x08: return ReadString();
                case 0x09:
                case 0x18: Position += ReadULeb128(); return null;
                case 0x0a: Position += ReadByte(); return null;
                case 0x0b:
                case 0x0c:
                case 0x11: return (long)ReadByte();
                case 0x0d:
                case 0x0f:
                case 0x15: return ReadULeb128();
                case 0x0e:
                case 0x17: return ReadOffset(is64);
                case 0x10: return version <= 2 ? ReadFixed(addressSize) : ReadOffset(is64);
                case 0x12: return (long)ReadUInt16();
                case 0x13: return ReadFixed(4);
                case 0x14:
                case 0x20: return ReadFixed(8);
                case 0x16: return ReadForm(ReadULeb128(), is64, addressSize, version);
                case 0x19: return 1L;
                case 0x1e: Position += 16; return null;
                case 0x1f: return ReadOffset(is64);
                default: throw new InvalidDataException("Unsupported DWARF form 0x" + form.ToString("x"));
            }
        }
    }
}

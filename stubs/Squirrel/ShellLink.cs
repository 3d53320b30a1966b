// Stand-in for Squirrel.Shell.ShellLink (part of the Squirrel stand-in): writes and reads a Windows shortcut
// file (.lnk, the MS-SHLLINK binary format) with its target, working directory and icon.
using System;
using System.IO;
using System.Text;

namespace Squirrel.Shell
{
    /// <summary>
    /// Reads and writes the file's bytes itself on any system, where Squirrel's class goes through
    /// the link object of the Windows shell.
    /// </summary>
    public class ShellLink
    {
        private static readonly Guid LinkClsid = new Guid("00021401-0000-0000-C000-000000000046");
        private const int HasTargetIdList = 0x1, HasLinkInfo = 0x2, HasName = 0x4, HasRelativePath = 0x8,
            HasWorkingDir = 0x10, HasArguments = 0x20, HasIconLocation = 0x40, IsUnicode = 0x80;

        public string Target { get; set; }
        public string WorkingDirectory { get; set; }
        public string IconPath { get; set; }
        public int IconIndex { get; set; }

        public void Save(string file)
        {
            using (var w = new BinaryWriter(File.Create(file)))
            {
                w.Write(0x4C);
                w.Write(LinkClsid.ToByteArray());
                w.Write(IsUnicode | (Target != null ? HasLinkInfo : 0) | (WorkingDirectory != null ? HasWorkingDir : 0) | (IconPath != null ? HasIconLocation : 0));
                w.Write(new byte[32]);  // file attributes, three times, file size
                w.Write(IconIndex);
                w.Write(1);             // show command: SW_SHOWNORMAL
                w.Write(new byte[12]);  // hot key, reserved
                if (Target != null)
                {
                    // LinkInfo: header with Unicode offsets, VolumeID (fixed drive, no label), the path in ANSI then in Unicode.
                    var ansi = Encoding.Latin1.GetBytes(Target);
                    int basePath = 0x24 + 17, suffix = basePath + ansi.Length + 1, basePathUnicode = suffix + 1;
                    int suffixUnicode = basePathUnicode + 2 * Target.Length + 2;
                    // The volume is always written as a fixed drive with serial number 0 and no
                    // label, unlike the shell, which records the real volume of the target.
                    foreach (var value in new[] { suffixUnicode + 2, 0x24, 1, 0x24, basePath, 0, suffix, basePathUnicode, suffixUnicode, 17, 3, 0, 0x10 })
                        w.Write(value);
                    w.Write((byte)0);
                    w.Write(ansi);
                    w.Write((short)0);
                    w.Write(Encoding.Unicode.GetBytes(Target + "\0\0"));
                }
                foreach (var text in new[] { WorkingDirectory, IconPath })
                {
                    if (text == null) continue;
                    w.Write((ushort)text.Length);
                    w.Write(Encoding.Unicode.GetBytes(text));
                }
                w.Write(0);             // terminal block
            }
        }

        public void Open(string file)
        {
            using (var r = new BinaryReader(File.OpenRead(file)))
            {
                if (r.ReadInt32() != 0x4C || new Guid(r.ReadBytes(16)) != LinkClsid)
                    throw new InvalidDataException("Not a shell link: " + file);
                var flags = r.ReadInt32();
                r.ReadBytes(32);
                IconIndex = r.ReadInt32();
                r.ReadBytes(16);
                if ((flags & HasTargetIdList) != 0)
                    r.ReadBytes(r.ReadUInt16());
                // A link that has only an ID list gets no Target here, whereas the shell behind
                // Squirrel's class also takes the path from that list.
                Target = null;
                if ((flags & HasLinkInfo) != 0)
                {
                    var info = r.ReadBytes(r.ReadInt32() - 4);
                    int At(int offset) => BitConverter.ToInt32(info, offset - 4);
                    if ((At(8) & 1) != 0)
                        Target = At(4) >= 0x24
                            ? Text(info, At(28) - 4, true) + Text(info, At(32) - 4, true)
                            : Text(info, At(16) - 4, false) + Text(info, At(24) - 4, false);
                }
                string Next(int flag)
                {
                    if ((flags & flag) == 0) return null;
                    var length = r.ReadUInt16();
                    return (flags & IsUnicode) != 0 ? Encoding.Unicode.GetString(r.ReadBytes(2 * length)) : Encoding.Latin1.GetString(r.ReadBytes(length));
                }
                Next(HasName);
                Next(HasRelativePath);
                WorkingDirectory = Next(HasWorkingDir);
                Next(HasArguments);
                IconPath = Next(HasIconLocation);
            }
        }

        private static string Text(byte[] data, int at, bool unicode)
        {
            var end = at;
            while (data[end] != 0 || (unicode && data[end + 1] != 0))
                end += unicode ? 2 : 1;
            return (unicode ? Encoding.Unicode : Encoding.Latin1).GetString(data, at, end - at);
        }
    }
}

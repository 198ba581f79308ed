// Stand-in for OleCf (Eric Zimmerman's OLE compound file reader): OleCfFile reads the header, the
// FAT (through the DIFAT), the directory entries, the mini-FAT and the mini stream, and gives a
// directory entry's payload by following its FAT or mini-FAT chain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace OleCf
{
    public class DirectoryEntry
    {
        public string DirectoryName { get; set; }
        internal byte DirectoryType { get; set; }
        internal int StartSectorId { get; set; }
        public long DirectorySize { get; set; }
    }

    public class OleCfFile
    {
        private readonly byte[] rawBytes;
        private readonly int sectorSize;
        private readonly int miniSectorSize;
        private readonly uint miniStreamCutoff;
        private readonly int[] fat;
        private readonly int[] miniFat;
        private readonly byte[] miniStream;

        public List<DirectoryEntry> Directory { get; } = new List<DirectoryEntry>();

        public OleCfFile(byte[] rawBytes, string sourceFile)
        {
            if (rawBytes.Length < 512 || BitConverter.ToUInt64(rawBytes, 0) != 0xE11AB1A1E011CFD0)
                throw new Exception($"'{sourceFile}' is not an OLE compound file");
            this.rawBytes = rawBytes;
            sectorSize = 1 << BitConverter.ToUInt16(rawBytes, 0x1E);
            miniSectorSize = 1 << BitConverter.ToUInt16(rawBytes, 0x20);
            miniStreamCutoff = BitConverter.ToUInt32(rawBytes, 0x38);

            // The DIFAT: 109 FAT sector numbers in the header, the rest in a chain of DIFAT sectors
            var fatSectors = Enumerable.Range(0, 109).Select(i => BitConverter.ToInt32(rawBytes, 0x4C + i * 4)).ToList();
            int difatSector = BitConverter.ToInt32(rawBytes, 0x44);
            for (int n = BitConverter.ToInt32(rawBytes, 0x48); n > 0 && difatSector >= 0; n--)
            {
                int offset = (difatSector + 1) * sectorSize;
                fatSectors.AddRange(Enumerable.Range(0, sectorSize / 4 - 1).Select(i => BitConverter.ToInt32(rawBytes, offset + i * 4)));
                difatSector = BitConverter.ToInt32(rawBytes, offset + sectorSize - 4);
            }
            fat = ToInts(fatSectors.Take(BitConverter.ToInt32(rawBytes, 0x2C)).SelectMany(s => Sector(s)).ToArray());

            byte[] directory = Follow(BitConverter.ToInt32(rawBytes, 0x30), fat, rawBytes, sectorSize, sectorSize, -1);
            for (int offset = 0; offset + 128 <= directory.Length; offset += 128)
            {
                int nameLength = BitConverter.ToUInt16(directory, offset + 0x40);
                byte type = directory[offset + 0x42];
                if (type == 0)
                    continue;
                Directory.Add(new DirectoryEntry
                {
                    DirectoryName = Encoding.Unicode.GetString(directory, offset, Math.Max(0, Math.Min(64, nameLength) - 2)),
                    DirectoryType = type,
                    StartSectorId = BitConverter.ToInt32(directory, offset + 0x74),
                    DirectorySize = sectorSize == 512 ? BitConverter.ToUInt32(directory, offset + 0x78) : BitConverter.ToInt64(directory, offset + 0x78)
                });
            }

            miniFat = ToInts(Follow(BitConverter.ToInt32(rawBytes, 0x3C), fat, rawBytes, sectorSize, sectorSize, -1));
            var root = Directory.FirstOrDefault(d => d.DirectoryType == 5);
            miniStream = root == null ? new byte[0] : Follow(root.StartSectorId, fat, rawBytes, sectorSize, sectorSize, root.DirectorySize);
        }

        public byte[] GetPayloadForDirectory(DirectoryEntry directoryEntry)
        {
            if (directoryEntry.DirectoryType != 5 && directoryEntry.DirectorySize < miniStreamCutoff)
                return Follow(directoryEntry.StartSectorId, miniFat, miniStream, miniSectorSize, 0, directoryEntry.DirectorySize);
            return Follow(directoryEntry.StartSectorId, fat, rawBytes, sectorSize, sectorSize, directoryEntry.DirectorySize);
        }

        private ArraySegment<byte> Sector(int sector)
        {
            return new ArraySegment<byte>(rawBytes, (sector + 1) * sectorSize, sectorSize);
        }

        private static int[] ToInts(byte[] bytes)
        {
            return Enumerable.Range(0, bytes.Length / 4).Select(i => BitConverter.ToInt32(bytes, i * 4)).ToArray();
        }

        // Reads the chain that starts at sector 'start' (sector s at first + s * unit of source) up to 'size' bytes (-1: whole chain)
        private static byte[] Follow(int start, int[] table, byte[] source, int unit, int first, long size)
        {
            var payload = new MemoryStream();
            for (int sector = start, steps = 0; sector >= 0 && steps <= table.Length; sector = table[sector], steps++)
            {
                int offset = first + sector * unit;
                payload.Write(source, offset, Math.Min(unit, source.Length - offset));
            }
            return size < 0 || payload.Length <= size ? payload.ToArray() : payload.ToArray().Take((int)size).ToArray();
        }
    }
}

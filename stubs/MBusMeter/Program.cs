// Stand-in for the water meters on a wired M-Bus, which are a device: this console program is the
// bus with the meters of the meters file named on its command line. It reads the master's requests
// on standard input and writes the meters' answers on standard output; socat joins it to a pty that
// the program opens as its COM port:
//   socat PTY,link=<dir>/ttyMBus,raw,echo=0 EXEC:"mono <dir>/MBusMeter.exe <meters file>"
// It answers only from its meters file and from what was written to it since it started, and
// writes no file.
//
// Link layer (EN 13757-2): SND_NKE 10 40 A CS 16, REQ_UD2 10 5B|7B A CS 16, SND_UD 68 L L 68 53|73 A
// CI data CS 16; the answers are E5 and RSP_UD 68 L L 68 08 A 72 header records CS 16. A request
// with a bad checksum or an unknown CI gets no answer. Address 0-250 is a primary address, 253 the
// meters selected by CI 52 (id in BCD with F wildcards, manufacturer, version, medium; FF wildcards),
// 254 every meter. When several meters answer, their bytes collide (the line is the AND of them).
// SND_UD requests: CI 50 [n] selects data frame n (0 without n); CI A5 is the maker's action:
//   40 00 00 00 lock | 80 00 code(2) unlock with the total or partial code (CRC of the address) |
//   01 ids.. read configuration blocks | 02 count ids.. data.. write blocks | 03 type FDR table |
//   04 address(2) length inRam read memory.
// The answer of the next REQ_UD2 is the selected data frame, or the blocks, table or memory asked
// for, after a 0F record. Block 07 is the alarm register: writing FF 00 clears the status byte.
//
// Meters file (numbers in hex but primary and id):
// <Meters>
//   <Meter primary="1" id="12345678" manufacturer="ITW" version="32" medium="07" status="04">
//     <Frame number="0">04 13 E8 03 00 00</Frame>              data records of frame n
//     <Block id="71" access="rw|ro|locked">00 00 80 3F</Block> configuration block (locked: written
//                                                               only while unlocked)
//     <Fdr type="0">...</Fdr>                                    FDR table
//     <Memory address="0100">...</Memory>                        memory from that address
//   </Meter>
// </Meters>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace MBusMeter
{
    public class Meter
    {
        public int Primary;
        public byte[] Address = new byte[8];
        public byte Status;
        public bool Selected;
        public bool Unlocked;
        public byte Access;
        public int FrameNumber;
        public byte[] Pending;
        public Dictionary<int, byte[]> Frames = new Dictionary<int, byte[]>();
        public Dictionary<int, byte[]> Blocks = new Dictionary<int, byte[]>();
        public Dictionary<int, string> BlockAccess = new Dictionary<int, string>();
        public Dictionary<int, byte[]> Fdrs = new Dictionary<int, byte[]>();
        public Dictionary<int, byte[]> Memory = new Dictionary<int, byte[]>();

        public static Meter Load(XElement element)
        {
            var meter = new Meter { Primary = int.Parse((string)element.Attribute("primary")), Status = (byte)Number((string)element.Attribute("status") ?? "0") };
            var id = ((string)element.Attribute("id")).PadLeft(8, '0');
            for (int i = 0; i < 4; i++)
            {
                meter.Address[i] = byte.Parse(id.Substring(6 - 2 * i, 2), NumberStyles.HexNumber);
            }
            var name = (string)element.Attribute("manufacturer");
            int code = ((name[0] - 64) << 10) + ((name[1] - 64) << 5) + (name[2] - 64);
            meter.Address[4] = (byte)code;
            meter.Address[5] = (byte)(code >> 8);
            meter.Address[6] = (byte)Number((string)element.Attribute("version"));
            meter.Address[7] = (byte)Number((string)element.Attribute("medium"));
            foreach (var frame in element.Elements("Frame"))
            {
                meter.Frames[int.Parse((string)frame.Attribute("number"))] = Hex(frame.Value);
            }
            foreach (var block in element.Elements("Block"))
            {
                int blockId = Number((string)block.Attribute("id"));
                meter.Blocks[blockId] = Hex(block.Value);
                meter.BlockAccess[blockId] = (string)block.Attribute("access") ?? "rw";
            }
            foreach (var fdr in element.Elements("Fdr"))
            {
                meter.Fdrs[Number((string)fdr.Attribute("type"))] = Hex(fdr.Value);
            }
            foreach (var memory in element.Elements("Memory"))
            {
                meter.Memory[Number((string)memory.Attribute("address"))] = Hex(memory.Value);
            }
            return meter;
        }

        public static int Number(string hex)
        {
            return Convert.ToInt32(hex, 16);
        }

        public static byte[] Hex(string text)
        {
            var digits = new string(text.Where(Uri.IsHexDigit).ToArray());
            return Enumerable.Range(0, digits.Length / 2).Select(i => byte.Parse(digits.Substring(2 * i, 2), NumberStyles.HexNumber)).ToArray();
        }

        /// <summary>
        /// The unlock code of the meter: the EN 13757 CRC-16 of its secondary address followed by T
        /// (total) or P (partial).
        /// </summary>
        public ushort UnlockCode(bool total)
        {
            int crc = 0;
            foreach (byte b in Address.Concat(new[] { (byte)(total ? 'T' : 'P') }))
            {
                crc ^= b << 8;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 0x8000) != 0 ? (crc << 1) ^ 0x3D65 : crc << 1;
                }
            }
            return (ushort)crc;
        }

        public bool Matches(byte[] mask)
        {
            for (int i = 0; i < 4; i++)
            {
                for (int shift = 0; shift < 8; shift += 4)
                {
                    int digit = (mask[i] >> shift) & 0xF;
                    if (digit != 0xF && digit != ((Address[i] >> shift) & 0xF))
                    {
                        return false;
                    }
                }
            }
            return (mask[4] == 0xFF && mask[5] == 0xFF || mask[4] == Address[4] && mask[5] == Address[5])
                && (mask[6] == 0xFF || mask[6] == Address[6]) && (mask[7] == 0xFF || mask[7] == Address[7]);
        }

        public byte[] RespondUd()
        {
            var records = Pending ?? (Frames.ContainsKey(FrameNumber) ? Frames[FrameNumber] : new byte[0]);
            Pending = null;
            var body = new List<byte> { 0x08, (byte)Primary, 0x72 };
            body.AddRange(Address.Take(6));
            body.AddRange(new byte[] { Address[6], Address[7], Access++, Status, 0, 0 });
            body.AddRange(records);
            return Bus.LongFrame(body);
        }

        /// <summary>
        /// The maker's action of a SND_UD with CI A5; false when the meter does not know it.
        /// </summary>
        public bool Action(byte[] data)
        {
            switch (data[0])
            {
                case 0x40:
                    Unlocked = false;
                    return true;
                case 0x80:
                    int code = data[2] + (data[3] << 8);
                    Unlocked = code == UnlockCode(true) || code == UnlockCode(false);
                    return true;
                case 0x01:
                    var ids = data.Skip(1).ToList();
                    if (!ids.All(id => Blocks.ContainsKey(id)))
                    {
                        return false;
                    }
                    Pending = new byte[] { 0x0F }.Concat(ids.SelectMany(id => Blocks[id])).ToArray();
                    return true;
                case 0x02:
                    return Write(data);
                case 0x03:
                    if (!Fdrs.ContainsKey(data[1]))
                    {
                        return false;
                    }
                    Pending = new byte[] { 0x0F }.Concat(Fdrs[data[1]]).ToArray();
                    return true;
                case 0x04:
                    int address = data[1] + (data[2] << 8);
                    Pending = new byte[] { 0x0F }.Concat(Enumerable.Range(address, data[3]).Select(ReadMemory)).ToArray();
                    return true;
            }
            return false;
        }

        private byte ReadMemory(int address)
        {
            foreach (var region in Memory)
            {
                if (address >= region.Key && address < region.Key + region.Value.Length)
                {
                    return region.Value[address - region.Key];
                }
            }
            return 0xFF;
        }

        private bool Write(byte[] data)
        {
            int count = data[1];
            var ids = data.Skip(2).Take(count).ToList();
            if (!ids.All(id => Blocks.ContainsKey(id)))
            {
                return false;
            }
            int position = 2 + count;
            foreach (var id in ids)
            {
                var value = data.Skip(position).Take(Blocks[id].Length).ToArray();
                position += value.Length;
                if (BlockAccess[id] == "ro" || BlockAccess[id] == "locked" && !Unlocked)
                {
                    continue;
                }
                Blocks[id] = value;
                if (id == 0x07 && value.SequenceEqual(new byte[] { 0xFF, 0x00 }))
                {
                    Status = 0;
                }
            }
            return true;
        }
    }

    public class Bus
    {
        private readonly List<Meter> meters;

        public Bus(IEnumerable<Meter> meters)
        {
            this.meters = meters.ToList();
        }

        public static int Main(string[] args)
        {
            var bus = new Bus(XDocument.Load(args[0]).Root.Elements("Meter").Select(Meter.Load));
            var input = Console.OpenStandardInput();
            var output = Console.OpenStandardOutput();
            byte[] request;
            while ((request = ReadFrame(input)) != null)
            {
                var answer = bus.Answer(request);
                if (answer != null)
                {
                    output.Write(answer, 0, answer.Length);
                    output.Flush();
                }
            }
            return 0;
        }

        public static byte[] LongFrame(IList<byte> body)
        {
            var frame = new List<byte> { 0x68, (byte)body.Count, (byte)body.Count, 0x68 };
            frame.AddRange(body);
            frame.Add((byte)body.Sum(b => b));
            frame.Add(0x16);
            return frame.ToArray();
        }

        /// <summary>
        /// The next request on the line: C A (CI data) of a good frame, an empty array for a bad one,
        /// null at the end of the input.
        /// </summary>
        public static byte[] ReadFrame(Stream input)
        {
            int start;
            do
            {
                start = input.ReadByte();
                if (start < 0)
                {
                    return null;
                }
            } while (start != 0x10 && start != 0x68);
            if (start == 0x10)
            {
                var shortFrame = ReadBytes(input, 4);
                if (shortFrame == null)
                {
                    return null;
                }
                return shortFrame[2] == (byte)(shortFrame[0] + shortFrame[1]) && shortFrame[3] == 0x16 ? shortFrame.Take(2).ToArray() : new byte[0];
            }
            var head = ReadBytes(input, 3);
            var rest = head == null ? null : ReadBytes(input, head[0] + 2);
            if (rest == null)
            {
                return null;
            }
            var body = rest.Take(head[0]).ToArray();
            bool good = head[0] == head[1] && head[2] == 0x68 && head[0] >= 3 && rest[head[0]] == (byte)body.Sum(b => b) && rest[head[0] + 1] == 0x16;
            return good ? body : new byte[0];
        }

        private static byte[] ReadBytes(Stream input, int count)
        {
            var buffer = new byte[count];
            for (int i = 0; i < count; i++)
            {
                int value = input.ReadByte();
                if (value < 0)
                {
                    return null;
                }
                buffer[i] = (byte)value;
            }
            return buffer;
        }

        /// <summary>
        /// The bytes the meters put on the line for a request, null when none answers.
        /// </summary>
        public byte[] Answer(byte[] request)
        {
            if (request.Length < 2)
            {
                return null;
            }
            byte control = request[0], address = request[1];
            var addressed = meters.Where(m => address == 254 || address == 253 && m.Selected || address == m.Primary).ToList();
            var answers = new List<byte[]>();
            if (control == 0x40)
            {
                foreach (var meter in addressed)
                {
                    meter.Selected &= address != 253;
                    meter.Pending = null;
                    answers.Add(new byte[] { 0xE5 });
                }
            }
            else if (control == 0x5B || control == 0x7B)
            {
                answers.AddRange(addressed.Select(m => m.RespondUd()));
            }
            else if ((control == 0x53 || control == 0x73) && request.Length > 2)
            {
                var data = request.Skip(3).ToArray();
                if (request[2] == 0x52 && address == 253 && data.Length == 8)
                {
                    foreach (var meter in meters)
                    {
                        meter.Selected = meter.Matches(data);
                        if (meter.Selected)
                        {
                            answers.Add(new byte[] { 0xE5 });
                        }
                    }
                }
                foreach (var meter in request[2] == 0x52 ? new List<Meter>() : addressed)
                {
                    bool known = request[2] == 0x50 && data.Length <= 1 || request[2] == 0xA5 && data.Length > 0 && meter.Action(data);
                    if (request[2] == 0x50 && known)
                    {
                        meter.FrameNumber = data.Length == 1 ? data[0] : 0;
                    }
                    if (known)
                    {
                        answers.Add(new byte[] { 0xE5 });
                    }
                }
            }
            if (answers.Count == 0)
            {
                return null;
            }
            var line = Enumerable.Repeat((byte)0xFF, answers.Max(a => a.Length)).ToArray();
            foreach (var answer in answers)
            {
                for (int i = 0; i < answer.Length; i++)
                {
                    line[i] &= answer[i];
                }
            }
            return line;
        }
    }
}

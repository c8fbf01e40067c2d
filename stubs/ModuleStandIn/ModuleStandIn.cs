// Stand-in for an I/O module on a serial line reached through a serial-to-TCP server, which these
// machines lack. It listens on 127.0.0.1 and answers as one module, in ASCII or Modbus RTU, from
// the state it keeps. Start: ModuleStandIn.exe port modelID address ascii|modbus [do=HEX] [di=HEX]
// [mode=N] [type=HEX]. A model with AI channels answers "@AADI" with its alarm mode digit, DO byte
// and DI byte, another model with its DO byte and DI byte. Over Modbus it answers functions 1 to 6,
// 15 and 16, and function 0x46 sub-function 0x00 (the module's name) with its model ID.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using LANNOTRA;

namespace StandIn
{
    public class ModuleStandIn
    {
        const ushort linearModeReg = 896;   // AIProtocol's mapping status register
        const ushort alarmReg = 0x2c0;      // high mask << 8 | low mask, one register a channel

        public string modelID;
        public int address;
        public bool modbus;
        public int port;
        /// <summary>
        /// The Modbus tables. DO bits are coils from 0, DI bits discrete inputs from 0, over ASCII
        /// too.
        /// </summary>
        public bool[] coils = new bool[65536];
        public bool[] discretes = new bool[65536];
        public ushort[] holdings = new ushort[65536];
        public ushort[] inputs = new ushort[65536];
        public int alarmMode = 0;
        public int typeCode = 8;
        /// <summary>
        /// ASCII linear mapping: source low, source high, target low and target high a channel.
        /// The status is holdings[linearModeReg], as over Modbus.
        /// </summary>
        public float[,] linearMap = new float[16, 4];
        /// <summary>
        /// How many requests for this module came in.
        /// </summary>
        public int requests = 0;
        bool hasAI;
        TcpListener listener;

        public ModuleStandIn(int port, string modelID, int address, bool modbus)
        {
            this.modelID = modelID;
            this.address = address;
            this.modbus = modbus;
            CIO io = new CIO();
            Document.LoadModuleINI(modelID, ref io);
            hasAI = io.module.aiCh > 0;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            this.port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Thread accept = new Thread(AcceptLoop);
            accept.IsBackground = true;
            accept.Start();
        }

        public static void Main(string[] args)
        {
            ModuleStandIn module = new ModuleStandIn(Convert.ToInt32(args[0]), args[1], Convert.ToInt32(args[2]), args[3] == "modbus");
            for (int i = 4; i < args.Length; i++)
            {
                string[] values = args[i].Split('=');
                int value = Convert.ToInt32(values[1], values[0] == "mode" ? 10 : 16);
                if (values[0] == "do" || values[0] == "di")
                    module.SetBits(values[0] == "do" ? module.coils : module.discretes, 0, 32, (uint)value);
                else if (values[0] == "mode")
                    module.alarmMode = value;
                else if (values[0] == "type")
                    module.typeCode = value;
            }
            Console.WriteLine(string.Format("Module {0} at address {1} listens on 127.0.0.1:{2} ({3})", args[1], args[2], module.port, args[3]));
            Thread.Sleep(Timeout.Infinite);
        }

        public void Stop()
        {
            listener.Stop();
        }

        public void SetBits(bool[] table, int first, int count, uint value)
        {
            for (int i = 0; i < count; i++)
                table[first + i] = ((value >> i) & 1) != 0;
        }

        uint GetBits(bool[] table, int first, int count)
        {
            uint value = 0;
            for (int i = 0; i < count; i++)
                value |= (table[first + i] ? 1u : 0u) << i;
            return value;
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    Thread serve = new Thread(() => Serve(client));
                    serve.IsBackground = true;
                    serve.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    while (true)
                    {
                        byte[] reply = modbus ? AnswerModbus(ReadFrame(client, stream)) : AnswerAscii(ReadLine(stream));
                        if (reply != null)
                            stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (Exception)
                {
                    // The client closed the link.
                }
            }
        }

        static int ReadByte(Stream stream)
        {
            int b = stream.ReadByte();
            if (b < 0)
                throw new EndOfStreamException();
            return b;
        }

        static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            for (int b = ReadByte(stream); b != '\r'; b = ReadByte(stream))
                line.Append((char)b);
            return line.ToString();
        }

        /// <summary>
        /// A request frame: its length follows from the function, or, for another function, it
        /// is what has come in a short while.
        /// </summary>
        static byte[] ReadFrame(TcpClient client, Stream stream)
        {
            MemoryStream frame = new MemoryStream();
            frame.WriteByte((byte)ReadByte(stream));
            int function = ReadByte(stream);
            frame.WriteByte((byte)function);
            int rest = (function >= 1 && function <= 6) ? 6 : (function == 15 || function == 16) ? 4 : 0;
            for (int i = 0; i < rest; i++)
                frame.WriteByte((byte)ReadByte(stream));
            if (rest == 4)
            {
                int byteCount = ReadByte(stream);
                frame.WriteByte((byte)byteCount);
                for (int i = 0; i < byteCount + 2; i++)
                    frame.WriteByte((byte)ReadByte(stream));
            }
            if (rest == 0)
            {
                Thread.Sleep(20);
                while (client.Available > 0)
                    frame.WriteByte((byte)ReadByte(stream));
            }
            return frame.ToArray();
        }

        byte[] AnswerAscii(string request)
        {
            int aa;
            if (request.Length < 3 || !int.TryParse(request.Substring(1, 2), NumberStyles.HexNumber, null, out aa) || aa != address)
                return null;
            requests++;
            string head = string.Format("!{0:X2}", address);
            string body = request.Substring(3);
            string answer = string.Format("?{0:X2}", address);
            uint outputs = GetBits(coils, 0, 8);
            uint inputBits = GetBits(discretes, 0, 8);
            Match linear = Regex.Match(body, @"^L([0-9A-F])(([+-][0-9.]+){4})?$");
            if (request[0] == '$' && body == "M")
                answer = head + modelID;
            else if (request[0] == '$' && body == "F")
                answer = head + "A1.00";
            else if (request[0] == '$' && body == "2")
                answer = head + string.Format("{0:X2}0600", typeCode);
            else if (request[0] != '@')
            {
            }
            else if (body == "DI")
                answer = head + (hasAI ? alarmMode.ToString() : "") + string.Format("{0:X2}{1:X2}", outputs, inputBits);
            else if (hasAI && body.StartsWith("RAO"))
            {
                int ch = body.Length > 3 ? Convert.ToInt32(body.Substring(3), 16) : 0;
                answer = head + string.Format("{0:X4}", holdings[alarmReg + ch]);
            }
            else if (hasAI && body == "A")
                answer = head + holdings[linearModeReg].ToString();
            else if (hasAI && (body == "A0" || body == "A1"))
            {
                holdings[linearModeReg] = (ushort)(body[1] - '0');
                answer = head;
            }
            else if (hasAI && linear.Success)
            {
                int ch = Convert.ToInt32(linear.Groups[1].Value, 16);
                answer = head;
                for (int i = 0; i < 4; i++)
                {
                    if (linear.Groups[2].Success)
                        linearMap[ch, i] = float.Parse(linear.Groups[3].Captures[i].Value, CultureInfo.InvariantCulture);
                    else
                        answer += (linearMap[ch, i] < 0 ? "-" : "+") + Math.Abs(linearMap[ch, i]).ToString("000.000", CultureInfo.InvariantCulture);
                }
            }
            else if (Regex.IsMatch(body, hasAI ? "^DO[0-9A-F]{2}$" : "^[0-9A-F]{1,8}$"))
            {
                SetBits(coils, 0, 32, Convert.ToUInt32(body.Replace("DO", ""), 16));
                answer = ">";
            }
            return Encoding.ASCII.GetBytes(answer + "\r");
        }

        byte[] AnswerModbus(byte[] request)
        {
            int len = request.Length;
            // A frame for address 0 gets no reply and changes nothing in this stub, whereas the
            // Modbus standard has every server carry out a broadcast write without replying.
            if (len < 4 || IOAPI.CRC16(request, len) != 0 || request[0] != address)
                return null;
            requests++;
            int function = request[1];
            int first = (len >= 8) ? (request[2] << 8) | request[3] : 0;
            // Counts are checked only against the end of the tables, so a count of 0, or one above
            // the standard's limits such as 125 registers for a read, gets a normal reply here;
            // the Modbus standard answers these with exception code 3.
            int count = (len >= 8) ? (request[4] << 8) | request[5] : 0;
            MemoryStream reply = new MemoryStream();
            reply.Write(request, 0, 2);
            if (function == 5 || function == 6)
                count = 1;
            if (function == 0x46 && request[2] == 0)
            {
                // The module's name: sub-function 0x00, then the model ID as ASCII characters.
                reply.WriteByte(0);
                byte[] name = Encoding.ASCII.GetBytes(modelID);
                reply.Write(name, 0, name.Length);
            }
            else if (function < 1 || (function > 6 && function != 15 && function != 16) || len < 8)
            {
                reply.SetLength(0);
                reply.WriteByte(request[0]);
                reply.WriteByte((byte)(function | 0x80));
                reply.WriteByte(1); // illegal function
            }
            else if (first + count > 65536)
            {
                reply.SetLength(0);
                reply.WriteByte(request[0]);
                reply.WriteByte((byte)(function | 0x80));
                reply.WriteByte(2); // illegal data address
            }
            else if (function == 1 || function == 2)
            {
                bool[] table = (function == 1) ? coils : discretes;
                int bytes = (count + 7) / 8;
                reply.WriteByte((byte)bytes);
                for (int i = 0; i < bytes; i++)
                    reply.WriteByte((byte)GetBits(table, first + i * 8, Math.Min(8, count - i * 8)));
            }
            else if (function == 3 || function == 4)
            {
                ushort[] table = (function == 3) ? holdings : inputs;
                reply.WriteByte((byte)(count * 2));
                for (int i = 0; i < count; i++)
                {
                    reply.WriteByte((byte)(table[first + i] >> 8));
                    reply.WriteByte((byte)table[first + i]);
                }
            }
            else
            {
                // This stub turns the coil on whenever the value's high byte is FF and off
                // otherwise; the Modbus standard answers any value other than FF 00 and 00 00 with
                // exception code 3.
                if (function == 5)
                    coils[first] = request[4] == 0xff;
                else if (function == 6)
                    holdings[first] = (ushort)((request[4] << 8) | request[5]);
                else if (function == 15)
                {
                    for (int i = 0; i < count; i++)
                        coils[first + i] = ((request[7 + i / 8] >> (i % 8)) & 1) != 0;
                }
                else
                {
                    // The byte count in request[6] is not compared with count in this stub, unlike
                    // the Modbus standard, which answers a mismatch with exception code 3.
                    for (int i = 0; i < count; i++)
                        holdings[first + i] = (ushort)((request[7 + i * 2] << 8) | request[8 + i * 2]);
                }
                reply.Write(request, 2, 4);
            }
            byte[] frame = new byte[reply.Length + 2];
            reply.ToArray().CopyTo(frame, 0);
            ushort crc = IOAPI.CRC16(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);
            return frame;
        }
    }
}

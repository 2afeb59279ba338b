/*
 * Implements a length-prefixed text protocol over TCP. DahuaNetWorkStream sends each message as a
 * 12-byte header, the literal "5A6B" followed by the body's byte count as eight decimal digits,
 * and then the body in the encoding field's code page. On reading, it rebuilds whole frames across
 * partial socket reads and keeps surplus bytes in the inherited tempData and tempDataLenth for the
 * next Read. DahuaEvent and DaHuaStatus hold event and door status values. DahuaUtil joins and
 * splits door numbers of the form deviceId_tunnel.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SysaniaCommon;
using SysaniaCommon.Network;

namespace ZenteRia.DahuaAcess
{
    public class DahuaEvent
    {
        /// <summary>
        /// Text fields start as empty strings instead of null; DoorIP and DoorNo stay null.
        /// </summary>
        public DahuaEvent()
        {
            this.EventTime = "";
            this.EventName = "";
            this.CardNo = "";
            this.EmpNo = "";
            this.EmpName = "";
            this.DeptName = "";
        }

        public string DoorIP { get; set; }
        public string DoorNo { get; set; }
        public int EventID { get; set; }
        public string EventTime { get; set; }
        public string EventName { get; set; }
        public string CardNo { get; set; }
        public string EmpNo { get; set; }
        public string EmpName { get; set; }
        public string DeptName { get; set; }

    }

    public class DahuaNetWorkStream : NetworkStreamPlus
    {
        /// <summary>
        /// The header is four literal characters plus eight length digits.
        /// </summary>
        private const int headLenght = 12;

        /// <summary>
        /// The same encoding is used for the header, the outgoing body and the decoded reply, so
        /// both peers must agree on it.
        /// </summary>
        public string encoding = "GB2312";

        public DahuaNetWorkStream(NetworkStream netStream) : base(netStream)
        {

        }

        private int getLength(byte[] data)
        {
            // The eight characters after the literal are parsed as a decimal length. A header of
            // "5A6B00000025" gives 25. Text that does not parse gives 0.
            string length = Encoding.GetEncoding(encoding).GetString(data, 4, 8);
            int l = 0;
            int.TryParse(length, out l);
            return l;
        }

        public override void Read(out byte[] data)
        {
            // After eventDone is set, the loop below reads exception and numberOfBytesRead from
            // this object, which is passed to the inherited AsyncReadCallback.
            AsyncReadStateObject obj = new AsyncReadStateObject
            {
                eventDone = new ManualResetEvent(false),
                stream = Stream,
                exception = null,
                numberOfBytesRead = -1
            };

            byte[] tmp = new byte[ReceiveBufferSize];
            using (MemoryStream str = new MemoryStream(ReceiveBufferSize))
            {
                int len = 0;
                int cache = 0;

                // Bytes left over from an earlier call start with the next frame's header. They
                // are used before reading the socket again.
                if (tempDataLenth >= headLenght)
                {
                    try
                    {
                        len = getLength(tempData);
                        cache = tempDataLenth - headLenght;
                        // The whole frame is already buffered. For example, with 40 leftover bytes
                        // and a length of 20, cache is 28, the body is bytes 12 to 31, and the
                        // last 8 bytes move to the front of a fresh buffer, making tempDataLenth
                        // 8.
                        if (cache >= len)
                        {
                            int nextLenth = cache - len;
                            byte[] remainder = new byte[nextLenth];
                            Array.Copy(tempData, headLenght + len, remainder, 0, nextLenth);
                            tempDataLenth = tempDataLenth - len - headLenght;
                            str.Write(tempData, headLenght, len);
                            data = getData(str, len);
                            tempData = new byte[ReceiveBufferSize];
                            remainder.CopyTo(tempData, 0);
                            return;
                        }
                        else
                        {
                            // The frame is only partly buffered. Its body bytes move into str, and
                            // tempDataLenth drops to 0. With 30 leftover bytes and a length of 50,
                            // 18 bytes are taken and 32 more must come from the socket.
                            tempDataLenth = tempDataLenth - cache - headLenght;
                            str.Write(tempData, headLenght, cache);
                            tempData = new byte[ReceiveBufferSize];
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure here is only logged, and reading goes on with whatever len and
                        // cache were set.
                        Logger.Exception(ex);
                    }
                }

                while (true)
                {
                    // Resetting before each read keeps the previous completion signal from being
                    // taken as this read's result.
                    obj.eventDone.Reset();
                    Stream.BeginRead(tmp, 0, tmp.Length, AsyncReadCallback, obj);
                    // A read that does not complete within ReadTimeout is reported as a
                    // SocketException.
                    if (!obj.eventDone.WaitOne(Stream.ReadTimeout, false))
                    {
                        throw new SocketException();
                    }

                    if (obj.exception != null)
                    {
                        throw obj.exception;
                    }
                    else if (obj.numberOfBytesRead == 0)
                    {
                        // A zero-byte read means the remote side closed the connection.
                        throw new SocketException();
                    }
                    else if (obj.numberOfBytesRead > 0)
                    {
                        if (len == 0)
                        {
                            // A len of 0 means no header has been seen yet, so this chunk starts
                            // the frame. If the first read returns 100 bytes and the header says
                            // 500, cache starts at 88, and later chunks add to it until it reaches
                            // 500.
                            len = getLength(tmp);
                            cache = obj.numberOfBytesRead - headLenght;
                            str.Write(tmp, headLenght, cache);
                        }
                        else
                        {
                            str.Write(tmp, 0, obj.numberOfBytesRead);
                            cache += obj.numberOfBytesRead;
                        }
                        // The last chunk can run past the body into the next frame, so cache may
                        // exceed len.
                        if (cache >= len) break;
                    }
                }

                if (cache == len)
                {
                    data = getData(str, len);
                }
                else if (cache > len)
                {
                    // The surplus is appended after any bytes already in tempData. With cache 520
                    // and len 500, 20 bytes are copied at offset tempDataLenth, and tempDataLenth
                    // grows by 20.
                    data = getData(str, len);
                    int lenth = tempDataLenth;
                    tempDataLenth = cache - len;
                    Array.Copy(str.ToArray(), len, tempData, lenth, tempDataLenth);
                    tempDataLenth = tempDataLenth + lenth;
                }
                else
                {
                    data = null;
                }
            }
        }

        /// <summary>
        /// Blocks until the write completes or WriteTimeout elapses. An error raised in the
        /// callback is rethrown here, and a timeout becomes TimeoutException, unlike Read, which
        /// raises SocketException.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int size)
        {
            AsyncWriteStateObject stuff = new AsyncWriteStateObject
            {
                eventDone = new ManualResetEvent(false),
                stream = Stream,
                exception = null
            };

            Stream.BeginWrite(buffer, offset, size,
                AsyncWriteCallback, stuff);

            if (stuff.eventDone.WaitOne(Stream.WriteTimeout, false))
            {
                if (stuff.exception != null)
                {
                    throw stuff.exception;
                }
            }
            else
            {
                throw new System.TimeoutException();
            }
        }


        public override void Read(out string answer)
        {
            byte[] data = null;
            Read(out data);
            // A null frame gives a null answer instead of an empty string.
            answer = data != null ? Encoding.GetEncoding(encoding).GetString(data) : null;
        }

        public void WriteMsg(string msg, int codePage = 65001)
        {
            // A null or blank message sends nothing.
            if (!string.IsNullOrWhiteSpace(msg))
            {
                byte[] tmp = System.Text.Encoding.GetEncoding(encoding).GetBytes(msg);

                // The length counts encoded bytes, not characters, so two Chinese characters,
                // which take four bytes in GB2312, give the header "5A6B00000004".
                byte[] head = System.Text.Encoding.GetEncoding(encoding).GetBytes($"5A6B{tmp.Length.ToString().PadLeft(8, '0')}");

                byte[] data = new byte[tmp.Length + head.Length];
                Array.Copy(head, 0, data, 0, head.Length);
                Array.Copy(tmp, 0, data, head.Length, tmp.Length);

                Write(data, 0, data.Length);
            }
        }
    }


    public class DaHuaStatus
    {
        public DaHuaStatus()
        {
            // LinkState starts at 2, and the other states start at 0.
            LinkState = 2;
            AlarmState = 0;
            DoorState = 0;
            Menace = 0;
        }
        public DaHuaStatus(int linkState, int alarmState = 0, int doorState = 0, int menace = 0)
        {
            this.LinkState = linkState;
            this.AlarmState = alarmState;
            this.DoorState = doorState;
            this.Menace = menace;
        }

        /// <summary>
        /// DoorIP and DoorNo are left as they are.
        /// </summary>
        public void resetState(int linkState, int alarmState = 0, int doorState = 0, int menace = 0)
        {
            this.LinkState = linkState;
            this.AlarmState = alarmState;
            this.DoorState = doorState;
            this.Menace = menace;
        }

        public DaHuaStatus(int linkState, string doorIp, string doorNo, int alarmState = 0, int doorState = 0, int menace = 0)
        {
            this.LinkState = linkState;
            this.AlarmState = alarmState;
            this.DoorState = doorState;
            this.Menace = menace;
            this.DoorIP = doorIp;
            this.DoorNo = doorNo;
        }
        public string DoorIP { get; set; }
        public string DoorNo { get; set; }
        public int LinkState { get; set; }
        public int AlarmState { get; set; }
        public int DoorState { get; set; }
        public int Menace { get; set; }
    }

    public class DahuaUtil
    {
        /// <summary>
        /// maininfo{id}_{ddinfo.tunnel}
        /// </summary>
        /// <param name="doorNo"></param>
        /// <returns></returns>
        public static string getDahuaDoorNo(string doorNo)
        {
            if (!string.IsNullOrWhiteSpace(doorNo))
            {
                // The string must split into exactly two parts: "12_3" gives "3", while "12_3_4",
                // "123" or a blank string give an empty string.
                string[] tmp = doorNo.Split('_');
                if (tmp != null && tmp.Length == 2)
                {
                    return tmp[1];
                }
            }
            return string.Empty;
        }

        public static string getDahuaDeviceId(string doorNo)
        {
            if (!string.IsNullOrWhiteSpace(doorNo))
            {
                // Uses the same two-part rule as getDahuaDoorNo, taking the first part, so "12_3"
                // gives "12".
                string[] tmp = doorNo.Split('_');
                if (tmp != null && tmp.Length == 2)
                {
                    return tmp[0];
                }
            }
            return string.Empty;
        }

        public static string setDahuaDoorNo(string devId, string tunnel)
        {
            // A blank value on either side gives an empty string. A devId that contains '_'
            // produces three parts, which the getters reject.
            if (!string.IsNullOrWhiteSpace(devId) && !string.IsNullOrWhiteSpace(tunnel))
            {
                return string.Format("{0}_{1}", devId, tunnel);
            }
            return string.Empty;
        }
    }
}

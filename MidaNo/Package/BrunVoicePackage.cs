/*
 * Answers each voice-download packet from a cabin device by checking the chunk the device echoed
 * back against cabindev.Data. It then loads the next chunk of up to 1024 bytes into the same
 * native buffer. The position travels in the packet as SoundPage, counted in 64-byte units.
 * cabindev keeps the data, error count and finished flag between packets. A mismatch rewinds to a
 * 4096-byte boundary and retries; more than three mismatches in a row fail the transfer, and
 * running past the data ends it successfully.
 */
using System;
using SysaniaCommon;
using System.Runtime.InteropServices;
using ZenteRia.Model.Event;

namespace MidaNo.Package
{
    public class BrunVoicePackage : PackageBase
    {
        public BrunVoicePackage(Byte[] buffer)
            : base(buffer)
        {

        }

        /// <summary>
        /// Null when the current device is not a CabinDevice.
        /// </summary>
        public CabinDevice cabindev
        {
            get { return currentDevice as CabinDevice; }
        }

        /// <summary>
        /// Virtual so a subclass can raise other events for the same outcome; SuccessEvent is
        /// raised when the transfer ends with ErrorCount at most 3, FaildEvent otherwise.
        /// </summary>
        protected virtual GenerateEventType SuccessEvent { get { return GenerateEventType.DownLoadVoiceDataOK; } }

        protected virtual GenerateEventType FaildEvent { get { return GenerateEventType.DownLoadVoiceDataFaild; } }

        /// <summary>
        /// True when length equals data2.Length and the first length bytes of data1 match data2;
        /// data1 must be at least that long.
        /// </summary>
        private bool compareData(Byte[] data1, Int64 length, Byte[] data2)
        {
            if (length != data2.Length)
            {
                return false;
            }
            else
            {
                for (Int32 i = 0; i < data2.Length; i++)
                {
                    if (data1[(int)i] != data2[i])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private Boolean checkPage(UInt16 page1, UInt16 page2)
        {
            if (page1 == 0 || page2 == 0)
            {
                return false;
            }
            if (page1 == page2)
            {
                return true;
            }
            return false;
        }

        protected override void handlePackage()
        {
            // The struct read here is a managed copy; updateSoundLen and updateSoundPage below
            // reach the native buffer only through StructureToPtr near the end.
            IntPtr SOUND_DATA_IN = ImportDll.GetSoundBuffer(buffer);
            SOUND_DATA SOUND_DATA_STRUCT = (SOUND_DATA)Marshal.PtrToStructure(SOUND_DATA_IN, typeof(SOUND_DATA));

            // Byte offset in cabindev.Data of the chunk the device reports, e.g. page 80 gives
            // offset 5120.
            Int64 Offset = (Int64)SOUND_DATA_STRUCT.SoundPage * 64;

           
              

                try
                {
                    // A non-zero length means the device is echoing the last chunk sent; zero
                    // starts sending from the reported page.
                    if (SOUND_DATA_STRUCT.SoundLen > 0)
                    {
                        Byte[] preSendData = new byte[SOUND_DATA_STRUCT.SoundLen];
                        Array.Copy(cabindev.Data, Offset, preSendData, 0, SOUND_DATA_STRUCT.SoundLen);
                        if (!compareData(SOUND_DATA_STRUCT.SoundData, SOUND_DATA_STRUCT.SoundLen, preSendData))
                        {
                            // The count lives on the device, so mismatches in consecutive packets
                            // add up and the fourth ends the transfer.
                            if (++cabindev.ErrorCount > 3)
                            {
                                SOUND_DATA_STRUCT.updateSoundLen(0);
                            }
                            else
                            {
                                // Clearing the low 12 bits rewinds to a 4096-byte boundary, e.g.
                                // 5120 becomes 4096, and 1024 bytes are resent from there.
                                Offset &= 0xFFFFF000;
                                SOUND_DATA_STRUCT.updateSoundLen(1024);
                            }
                        }
                        else
                        {
                            // SoundLen stays as echoed, so a short final chunk fails the 1024 test
                            // below and finishes the transfer.
                            Offset += SOUND_DATA_STRUCT.SoundLen;
                            cabindev.ErrorCount = 0;
                        }
                    }
                    else
                    {
                        cabindev.ErrorCount = 0;
                        // Adding zero leaves Offset unchanged; length 1024 makes the code below
                        // load the first full chunk.
                        Offset += SOUND_DATA_STRUCT.SoundLen;
                        SOUND_DATA_STRUCT.updateSoundLen(1024);
                        cabindev.timeout = cabindev.DefaultTimeOut;
                    }

                    // Integer division truncates, e.g. offset 2500 gives page 39.
                    SOUND_DATA_STRUCT.updateSoundPage((UInt16)(Offset / 64));


                    // Only length 1024 continues: a start, a retry or a full matched chunk.
                    if (1024 == SOUND_DATA_STRUCT.SoundLen)
                    {
                        if (Offset < cabindev.Data.Length)
                        {
                            // E.g. Data.Length 2500 at offset 2048 leaves 452, so the last chunk
                            // and SoundLen become 452.
                            Int64 HowMuchLeft = (Int64)(cabindev.Data.Length - Offset);

                            if (HowMuchLeft >= 1024)
                            {
                                Array.Copy(cabindev.Data, Offset, SOUND_DATA_STRUCT.SoundData, 0, 1024);
                            }
                            else
                            {
                                SOUND_DATA_STRUCT.updateSoundLen((UInt16)HowMuchLeft);
                                Array.Copy(cabindev.Data, Offset, SOUND_DATA_STRUCT.SoundData, 0, (int)HowMuchLeft);
                            }
                        }
                        else
                        {
                            SOUND_DATA_STRUCT.updateSoundLen(0);
                        }
                    }
                    else
                    {
                        SOUND_DATA_STRUCT.updateSoundLen(0);
                    }

                }
                catch
                {
                    // Any exception, such as a copy past the end of cabindev.Data, forces the
                    // failed outcome by pushing the count above 3.
                    cabindev.ErrorCount = 4;
                    SOUND_DATA_STRUCT.updateSoundLen((ushort)0);
                }

                // Length zero is the single end signal, whether from success, repeated mismatches
                // or an exception.
                if (SOUND_DATA_STRUCT.SoundLen == 0)
                {
                    cabindev.IsFinished = true;
                    if (cabindev.ErrorCount > 3)
                    {
                        generateEvent(FaildEvent);
                    }
                    else
                    {
                        generateEvent(SuccessEvent);
                    }
                }

                Marshal.StructureToPtr(SOUND_DATA_STRUCT, SOUND_DATA_IN, true);

                sendBackLength = ImportDll.SendSoundData(buffer);

                // Bytes 27 and 28 are compared as uppercase hex with SoundPage padded to four
                // digits, e.g. page 0x40 needs bytes 00 and 40; if they differ, sendBackLength is
                // set to 0.
                if (buffer[27].ToString("X").PadLeft(2, '0') + buffer[28].ToString("X").PadLeft(2, '0') != SOUND_DATA_STRUCT.SoundPage.ToString("X").PadLeft(4, '0'))
                {
                    sendBackLength = 0;
                }
        }
    }
}

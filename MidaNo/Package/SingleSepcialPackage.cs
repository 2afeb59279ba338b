/*
 * Specializes ComboSepcialPackage for a single special operation. It reads the ACCESSSEPCIAL
 * record by passing 8 to GetSepcailOp. It reports the outcome with the single-operation success or
 * failure event.
 */
using System;
using System.Runtime.InteropServices;
using ZenteRia.Model.Event;

namespace MidaNo.Package
{
    public class SingleSepcialPackage : ComboSepcialPackage
    {
        public SingleSepcialPackage(byte[] buffer)
            : base(buffer)
        {
            
        }
        protected override int getNCard(ref ACCESSSEPCIAL card)
        {
            IntPtr pIntPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ACCESSSEPCIAL)));
            // The native result is returned unchanged, so the base class keeps deciding what the
            // count means.
            int n = ImportDll.GetSepcailOp(buffer, 8, ref card);
            Marshal.FreeHGlobal(pIntPtr);
            return n;
        }

        /// <summary>
        /// Overrides the base hook so that the outcome is reported with single-operation event
        /// types, each with -1.
        /// </summary>
        protected override void generateSepcailEvent(bool success)
        {
            if (success)
            {
                generateEvent(GenerateEventType.SingleSepcialSuccess, -1);
            }
            else
            {
                generateEvent(GenerateEventType.SingleSepcialFaild, -1);
            }
        }
    }
}

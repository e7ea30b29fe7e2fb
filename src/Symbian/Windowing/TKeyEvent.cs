/*
 * Managed copy of a native key event with a fixed 16-byte layout: code at 0, scan code at 4,
 * modifiers at 8 and repeat count at 12. It can be built from typed enums or from raw numbers, and
 * Empty is all zeros.
 */
using System.Runtime.InteropServices;
using System;

namespace Symbian.Windowing
{
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    internal struct TKeyEvent
    {
        public TKeyEvent(TKeyCode code, TStdScanCode scanCode, TEventModifier modifiers, int repeats)
        {
            _code = (uint)code;
            _scanCode = scanCode;
            _modifiers = (uint)modifiers;
            _repeats = repeats;
        }
        /// <summary>
        /// Raw values are stored without checking that they match defined enum members.
        /// </summary>
        public TKeyEvent(uint code, int scanCode, uint modifiers, int repeats)
        {
            _code = code;
            _scanCode = (TStdScanCode)scanCode;
            _modifiers = modifiers;
            _repeats = repeats;
        }
        public TKeyCode Code { get { return (TKeyCode)_code; } set { _code = (uint)value; } }
        public TStdScanCode ScanCode { get { return _scanCode; } set { _scanCode = value; } }
        public TEventModifier Modifiers { get { return (TEventModifier)_modifiers; } set { _modifiers = (uint)value; } }
        public int Repeats { get { return _repeats; } set { _repeats = value; } }

        public static TKeyEvent Empty
        {
            get { return new TKeyEvent(); }
        }
        public override string ToString()
        {
            // Code and modifiers print as raw numbers, while the scan code prints through its
            // enum, so a defined value shows by name.
            return string.Format("Code: {0}, ScanCode {1}, Modifiers {2}, Repeats {3}", _code, _scanCode, _modifiers, _repeats);
        }

        [FieldOffset(0)]
        private UInt32 _code;
        [FieldOffset(4)]
        private TStdScanCode _scanCode;
        [FieldOffset(8)]
        private UInt32 _modifiers;
        [FieldOffset(12)]
        private int _repeats;
    }
}

/*
 * Exercises the pac8017HW card driver wrapper slot by slot. Init must run on a slot before its LED
 * and jumper calls succeed, and reads in volts, in raw counts and as averages are checked against
 * one another near 1 V. Failures come back as negative codes: -1 for a refused slot, -2 before
 * Init, -3 for a channel and -4 for a gain out of range. Arr2Str and two 8028U helper calls are
 * also covered.
 */
using System;
using pac8017HWNet;
using pac_i8028U_Private;
using Xunit;

namespace Tests
{
    public class DriverTests
    {
        [Fact]
        public void IdentifiesTheDriver()
        {
            short firmware = 0;
            pac8017HW.Init(1);
            Assert.Equal(0x0100, pac8017HW.LibVersion());
            // LibDate pads its text with NUL characters to a length of 32.
            Assert.Equal("Dec 13 2026".PadRight(32, '\0'), pac8017HW.LibDate());
            Assert.Equal(0, pac8017HW.FirmwareVersion(1, ref firmware));
            Assert.Equal(0x0102, firmware);
        }

        [Fact]
        public void SetsASlotUpAfterInit()
        {
            // No other test here initialises slot 5, so both calls see it before Init and return
            // -2.
            short jumper = -1;
            Assert.Equal(-2, pac8017HW.SetLED(5, 0x3));
            Assert.Equal(-2, pac8017HW.SingleEndJumper(5, ref jumper));
            Assert.Equal(0, pac8017HW.Init(5));
            Assert.Equal(0, pac8017HW.Select_SingleEnd_Differential(5, 1));
            Assert.Equal(0, pac8017HW.SingleEndJumper(5, ref jumper));
            Assert.Equal(1, jumper);
            Assert.Equal(0, pac8017HW.Select_SingleEnd_Differential(5, 0));
            Assert.Equal(0, pac8017HW.SingleEndJumper(5, ref jumper));
            Assert.Equal(0, jumper);
            Assert.Equal(0, pac8017HW.SetLED(5, 0x3));
            // Init refuses slot 8 with -1.
            Assert.Equal(-1, pac8017HW.Init(8));
        }

        [Fact]
        public void ReadingsOfOneChannelAgree()
        {
            float volts = 0, average = 0;
            short count = 0, averageCount = 0;
            pac8017HW.Init(2);
            pac8017HW.Select_SingleEnd_Differential(2, 0);
            Assert.Equal(0, pac8017HW.ReadAI(2, 3, 1, ref volts));
            Assert.Equal(0, pac8017HW.ReadAIHex(2, 3, 1, ref count));
            Assert.Equal(0, pac8017HW.ReadAI_AVG(2, 3, 1, 30, ref average));
            Assert.Equal(0, pac8017HW.ReadAIHex_AVG(2, 3, 1, 30, ref averageCount));
            Assert.InRange(volts, 0.99f, 1.01f);
            Assert.InRange(average, 0.999f, 1.001f);
            // Raw counts scale to 32767 at 5 V, so a 1 V reading is about 6553 counts. The
            // 30-sample averages must fall within a tenth of the single-read tolerance.
            Assert.InRange(count / 32767f * 5, 0.99f, 1.01f);
            Assert.InRange(averageCount / 32767f * 5, 0.999f, 1.001f);
            // Out of range: channel 8 of a differential card, and gain 5.
            Assert.Equal(-3, pac8017HW.ReadAI(2, 8, 1, ref volts));
            Assert.Equal(-4, pac8017HW.ReadAIHex(2, 0, 5, ref count));
        }

        [Fact]
        public void ReadsTheCalibration()
        {
            ushort gain = 0;
            short offset = 0;
            pac8017HW.Init(3);
            Assert.Equal(0, pac8017HW.GainOffset_Info(3, 2, ref gain, ref offset));
            Assert.Equal(32771, gain);
            Assert.Equal(5, offset);
            // An out-of-range second argument makes the call return -4.
            Assert.Equal(-4, pac8017HW.GainOffset_Info(3, 9, ref gain, ref offset));
        }

        [Fact]
        public void Arr2StrReadsUtf16()
        {
            // The bytes are read as UTF-16 little-endian, two bytes per character.
            Assert.Equal("AB", pac8017HW.Arr2Str(new byte[] { 0x41, 0, 0x42, 0 }));
        }

        [Fact]
        public void Card8028UCallsReachTheDriver()
        {
            // There are no assertions: the test passes if neither call throws.
            pac_i8028U_Help.pac_i8028U_SaveCurrentDA(1, 1);
            pac_i8028U_Help.pac_i8028U_ProcessSafeValue(1);
        }
    }
}

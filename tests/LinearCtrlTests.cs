/*
 * Exercises the LinearCtrl panel against a ModuleStandIn reached through IOAPITests.Remote, or
 * against an offline CIO from CmdParserTests.Module. Each test builds a module: holding 896
 * carries the enable status, and linearMap plus the holdings from 912 carry four values per
 * channel. The test then opens the panel in a shown Form and reads or sets its controls by name
 * through Field, Row and SetRow. The assertions compare the boxes with the module's registers and
 * map, so they rely on the panel reading and writing the module as soon as it is built or clicked.
 */
using System.Windows.Forms;
using LANNOTRA;
using StandIn;
using Xunit;

namespace Tests
{
    public class LinearCtrlTests
    {
        /// <summary>
        /// Builds the panel with the CIO's own isOffline flag and the given per-channel type bytes,
        /// then shows the form. The caller disposes the returned form, which also disposes the
        /// panel it holds.
        /// </summary>
        static Form Open(CIO io, byte[] types, out LinearCtrl panel)
        {
            Form form = new Form();
            panel = new LinearCtrl(io, io.isOffline, types);
            form.Controls.Add(panel);
            form.Show();
            return form;
        }

        /// <summary>
        /// Searches the whole control tree for the name and takes the first match. A missing name
        /// throws because an empty array is indexed, and a control of another type fails the cast.
        /// </summary>
        static T Field<T>(Control panel, string name) where T : Control
        {
            return (T)panel.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Returns channel ch's boxes in the order source low, source high, target low, target
        /// high. This is the same order as the four map values of that channel.
        /// </summary>
        static string[] Row(Control panel, int ch)
        {
            return new[] { Field<TextBox>(panel, "txtSourceLow" + ch).Text, Field<TextBox>(panel, "txtSourceHigh" + ch).Text,
                Field<TextBox>(panel, "txtTargetLow" + ch).Text, Field<TextBox>(panel, "txtTargetHigh" + ch).Text };
        }

        static void SetRow(Control panel, int ch, string a, string b, string c, string d)
        {
            Field<TextBox>(panel, "txtSourceLow" + ch).Text = a;
            Field<TextBox>(panel, "txtSourceHigh" + ch).Text = b;
            Field<TextBox>(panel, "txtTargetLow" + ch).Text = c;
            Field<TextBox>(panel, "txtTargetHigh" + ch).Text = d;
        }

        /// <summary>
        /// Lays out map as four floats per channel. Value i goes to linearMap[i / 4, i % 4] and,
        /// truncated to a short, to holding 912 + i as its ushort bit pattern. For example, map[5]
        /// lands in linearMap[1, 1] and holding 917.
        /// </summary>
        static ModuleStandIn Module(string id, bool modbus, int status, float[] map)
        {
            ModuleStandIn module = new ModuleStandIn(0, id, 1, modbus);
            module.holdings[896] = (ushort)status;
            for (int i = 0; i < map.Length; i++)
            {
                module.linearMap[i / 4, i % 4] = map[i];
                module.holdings[912 + i] = (ushort)(short)map[i];
            }
            return module;
        }

        [Fact]
        public void OpensWithWhatTheModuleHolds()
        {
            LinearCtrl panel;
            // Status 1 and type 8 over ASCII show one checked channel, formatted with a sign and
            // three decimals, so 2.5 reads +002.500.
            ModuleStandIn module = Module("7013", false, 1, new float[] { -10, 10, 0, 2.5f });
            using (Open(IOAPITests.Remote(module, 0), new byte[] { 8 }, out panel))
            {
                Assert.True(Field<CheckBox>(panel, "ckLinearMap").Checked);
                Assert.True(Field<Button>(panel, "btnConfigLinear").Enabled);
                Assert.Equal(new[] { "-010.000", "+010.000", "+000.000", "+002.500" }, Row(panel, 0));
                Assert.False(Field<TextBox>(panel, "txtSourceLow1").Visible);
                // The status read and one channel read; setting the box writes nothing.
                Assert.Equal(2, module.requests);
            }
            module.Stop();

            // Over Modbus with status 0 the box is clear, the button is disabled and values show
            // as plain integers, and both rows are visible.
            module = Module("87016", true, 0, new float[] { -5000, 5000, 0, 1000, -100, 100, -20, 20 });
            CIO io = IOAPITests.Remote(module, 3);
            using (Open(io, new byte[] { 1, 1 }, out panel))
            {
                Assert.False(Field<CheckBox>(panel, "ckLinearMap").Checked);
                Assert.False(Field<Button>(panel, "btnConfigLinear").Enabled);
                Assert.Equal(new[] { "-5000", "5000", "0", "1000" }, Row(panel, 0));
                Assert.Equal(new[] { "-100", "100", "-20", "20" }, Row(panel, 1));
                Assert.True(Field<TextBox>(panel, "txtSourceLow1").Visible);
            }
            // Reopening the same CIO after raising the status and autoConfig shows the box checked
            // but disabled, and the button still disabled.
            module.holdings[896] = 1;
            io.module.autoConfig = true;
            // A model ID with a suffix still shows the second channel that is read and written.
            io.module.ID = "87016P";
            using (Open(io, new byte[] { 1, 1 }, out panel))
            {
                Assert.True(Field<TextBox>(panel, "txtSourceLow1").Visible);
                Assert.True(Field<CheckBox>(panel, "ckLinearMap").Checked);
                Assert.False(Field<CheckBox>(panel, "ckLinearMap").Enabled);
                Assert.False(Field<Button>(panel, "btnConfigLinear").Enabled);
                Assert.Equal(new[] { "-5000", "5000", "0", "1000" }, Row(panel, 0));
            }
            module.Stop();
        }

        [Fact]
        public void CheckingTheBoxWritesTheStatus()
        {
            LinearCtrl panel;
            ModuleStandIn module = Module("7013", false, 0, new float[0]);
            using (Open(IOAPITests.Remote(module, 0), new byte[] { 8 }, out panel))
            {
                // Changing CheckState alone writes holding 896 and toggles the button, without any
                // click.
                Field<CheckBox>(panel, "ckLinearMap").CheckState = CheckState.Checked;
                Assert.Equal(1, module.holdings[896]);
                Assert.True(Field<Button>(panel, "btnConfigLinear").Enabled);
                Field<CheckBox>(panel, "ckLinearMap").CheckState = CheckState.Unchecked;
                Assert.Equal(0, module.holdings[896]);
                Assert.False(Field<Button>(panel, "btnConfigLinear").Enabled);
            }
            module.Stop();
        }

        [Fact]
        public void SetSwapsClampsAndWritesTheRange()
        {
            LinearCtrl panel;
            ModuleStandIn module = Module("7013", false, 1, new float[0]);
            CIO io = IOAPITests.Remote(module, 0);
            io.TT = 1;
            using (Open(io, new byte[] { 1 }, out panel))
            {
                // The type is passed again before the rows are edited by hand.
                panel.UpdateLinearMap(new byte[] { 1 });
                // Source 70 and -80 come out as -50 and +50: the pair is put in order and clamped
                // to ±50 for type 1. The empty target low becomes 0, and target 100 is kept.
                SetRow(panel, 0, "70", "-80", "", "100");
                Field<Button>(panel, "btnConfigLinear").PerformClick();
                Assert.Equal(new[] { "-050.000", "+050.000", "+000.000", "+100.000" }, Row(panel, 0));
                Assert.Equal(new float[] { -50, 50, 0, 100 }, new[] { module.linearMap[0, 0], module.linearMap[0, 1], module.linearMap[0, 2], module.linearMap[0, 3] });
            }
            module.Stop();

            // Over Modbus the limits are counts.
            module = Module("7013", true, 1, new float[0]);
            io = IOAPITests.Remote(module, 1);
            io.TT = 1;
            using (Open(io, new byte[] { 1 }, out panel))
            {
                panel.UpdateLinearMap(new byte[] { 1 });
                // The same type over Modbus clamps -7000 to -5000 counts and keeps 4000, and
                // holding 912 receives the ushort pattern of -5000.
                SetRow(panel, 0, "-7000", "4000", "-1", "1");
                Field<Button>(panel, "btnConfigLinear").PerformClick();
                Assert.Equal(new[] { "-5000", "4000", "-1", "1" }, Row(panel, 0));
                Assert.Equal(unchecked((ushort)-5000), module.holdings[912]);
            }
            module.Stop();
        }

        [Fact]
        public void ATypeChangeResetsOnlyThatChannel()
        {
            LinearCtrl panel;
            ModuleStandIn module = Module("87016", false, 1, new float[] { -1, 1, -1, 1, -2, 2, -2, 2 });
            CIO io = IOAPITests.Remote(module, 0);
            using (Open(io, new byte[] { 1, 1 }, out panel))
            {
                panel.UpdateLinearMap(new byte[] { 1, 1 });
                Assert.Equal(new[] { "-001.000", "+001.000", "-001.000", "+001.000" }, Row(panel, 0));
                // Changing only channel 0 from type 1 to 2 resets that row to ±100 and writes -100
                // into the map, while channel 1 keeps its ±2 values.
                panel.UpdateLinearMap(new byte[] { 2, 1 });
                Assert.Equal(new[] { "-100", "100", "-100", "100" }, Row(panel, 0));
                Assert.Equal(new[] { "-002.000", "+002.000", "-002.000", "+002.000" }, Row(panel, 1));
                Assert.Equal(-100, module.linearMap[0, 0]);
                Assert.Equal(2, module.linearMap[1, 3]);
                // Moving channel 1 to type 3 sets its label to a ±500 mV range and its map's
                // target high to 500, and leaves channel 0 as it was.
                panel.UpdateLinearMap(new byte[] { 2, 3 });
                Assert.Equal(new[] { "-100", "100", "-100", "100" }, Row(panel, 0));
                Assert.Equal("[a,b] must between [-500.0, 500.0] mV", Field<Label>(panel, "lbLinearCh1").Text);
                Assert.Equal(500, module.linearMap[1, 3]);
            }
            module.Stop();
        }

        [Fact]
        public void OfflineSetIsKeptForTheNextPanel()
        {
            LinearCtrl panel;
            CIO io = CmdParserTests.Module("7013", 0);
            io.netAddress = 9;
            io.isOffline = true;
            io.TT = 8;
            using (Open(io, new byte[] { 8 }, out panel))
            {
                Assert.False(Field<CheckBox>(panel, "ckLinearMap").Checked);
                panel.UpdateLinearMap(new byte[] { 8 });
                // -12 is clamped to -10 for type 8, and 5, 0 and 50 are kept.
                SetRow(panel, 0, "-12", "5", "0", "50");
                Field<Button>(panel, "btnConfigLinear").PerformClick();
            }
            // A fresh panel on the same CIO shows the set values, so the offline set outlives the
            // first form.
            using (Open(io, new byte[] { 8 }, out panel))
                Assert.Equal(new[] { "-010.000", "+005.000", "+000.000", "+050.000" }, Row(panel, 0));
        }
    }
}

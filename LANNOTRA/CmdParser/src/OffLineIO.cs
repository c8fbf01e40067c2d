/*
 * One process-wide list holds the entries, and every method locks that list, so concurrent calls
 * see it change one whole call at a time. UpdateCmd inserts or overwrites, SearchOfflineCmd
 * matches on address, slot and name, and GetCmd matches on slot and name only.
 */
using System.Collections.Generic;

namespace LANNOTRA
{
    /// <summary>
    /// The offline command table: request texts kept under a module's address, slot and name, in
    /// memory. An entry's offset is its place in the table.
    /// </summary>
    public static class OffLineIO
    {
        class OffLineCmd
        {
            public int address;
            public int slot;
            public string name;
            public string cmd;
        }

        static List<OffLineCmd> table = new List<OffLineCmd>();

        public static string UpdateCmd(CIO io, int address, int slot, ref int offset, string name, string cmd)
        {
            lock (table)
            {
                // An offset inside the table is taken as is, and that entry gets the new key and
                // text, whatever it held before; only an out-of-range offset, such as -1, searches
                // by key.
                if (offset < 0 || offset >= table.Count)
                    offset = table.FindIndex(x => x.address == address && x.slot == slot && x.name == name);
                if (offset < 0)
                {
                    offset = table.Count;
                    table.Add(new OffLineCmd());
                }
                table[offset].address = address;
                table[offset].slot = slot;
                table[offset].name = name;
                table[offset].cmd = cmd;
                return cmd;
            }
        }

        public static string GetCmd(int slot, string name, ref int offset)
        {
            lock (table)
            {
                // With modules at several addresses on one slot, this gives the first one added.
                offset = table.FindIndex(x => x.slot == slot && x.name == name);
                return offset < 0 ? string.Empty : table[offset].cmd;
            }
        }

        public static string SearchOfflineCmd(CIO io, string name)
        {
            lock (table)
            {
                OffLineCmd entry = table.Find(x => x.address == io.netAddress && x.slot == io.slotLocate && x.name == name);
                return entry == null ? string.Empty : entry.cmd;
            }
        }
    }
}

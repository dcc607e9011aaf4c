using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Device;
using Ixtetra;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixtetra.Tests
{
    /// <summary>Drives the app through the device runner's driver, on a fresh data folder each time.</summary>
    public class Phone
    {
        public readonly List<string> Lines = new List<string>();
        public readonly string Data = Path.Combine(Path.GetTempPath(), "ixtetra-" + Guid.NewGuid().ToString("N"));

        public Phone(string deviceId = "356938035643801")
        {
            Host.Output = line => { lock (Lines) Lines.Add(line); };
            Driver.Start(new Dictionary<string, string> { ["data"] = Data, ["device_id"] = deviceId, ["sim_operator"] = "37004", ["paired"] = "MPT-II" });
        }

        public string Db { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "db_sqlnet.db"); } }

        /// <summary>Runs the commands and returns the lines they printed.</summary>
        public List<string> Do(params string[] commands)
        {
            int start;
            lock (Lines) start = Lines.Count;
            foreach (string command in commands)
                Driver.Do(command);
            lock (Lines) return Lines.Skip(start).ToList();
        }

        public List<string> Configure(string server = "https://127.0.0.1")
        {
            return Do("tap btnMaintenance", "tap btnGetFile", "type TextServer " + server, "tap buttonOK", "tap btnBackMenu");
        }

        /// <summary>Sells from Main_Menu; waits for a new second first, as sales are referenced by the second.</summary>
        public List<string> Sell(string phone, string amount, int carrier = 0)
        {
            Thread.Sleep(1000 - DateTime.Now.Millisecond);
            return Do("tap btnRechange", "select spnCarrierList " + carrier, "type txtPhone " + phone, "type ddlCarrier " + amount, "tap btnSend", "button Enviar", "tap btnmenu");
        }

        /// <summary>The rows of a list on the front screen, as its adapter draws them.</summary>
        public List<string> Rows(int listId)
        {
            List<string> rows = null;
            Host.Run(() => rows = Host.Front.FindViewById<Android.Widget.ListView>(listId).Rows().ToList());
            return rows;
        }
    }
}

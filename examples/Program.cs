using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Faster.Entity;

namespace Examples
{
    /// <summary>
    /// One short command per part; see README.md.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                return Run(args);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("error: " + e.Message);
                return 1;
            }
        }

        static int Run(string[] args)
        {
            string command = args.Length > 0 ? args[0] : "";
            switch (command)
            {
                case "services":
                    Services(args.Length > 1 ? args[1] : "ServiceLibrary.ComputerInfoService",
                             args.Length > 2 ? args[2] : "GetComputerStats");
                    return 0;
                case "faster":
                    Faster();
                    return 0;
                case "wizard":
                    if (args.Length != 2 || (args[1] != "website" && args[1] != "webproject"))
                        break;
                    string folder = AppDomain.CurrentDomain.BaseDirectory;
                    WizardHost.Install(folder, folder);
                    foreach (string line in WizardHost.Run(args[1] == "website"))
                        Console.WriteLine(line);
                    return 0;
                case "mp4-to-aac":
                    if (args.Length != 3)
                        break;
                    Mp4ToAac(args[1], args[2]);
                    return 0;
            }
            Console.Error.WriteLine("usage: Examples.exe services [SERVICE METHOD] | faster | mp4-to-aac IN.mp4 OUT.aac | wizard website|webproject");
            return 2;
        }

        static void Services(string service, string method)
        {
            object result = RemotingHost.Invoke("ServiceLibrary", service, method);
            IDictionary stats = result as IDictionary;
            if (stats == null)
            {
                Console.WriteLine(result);
                return;
            }
            foreach (DictionaryEntry entry in stats)
                Console.WriteLine("{0}: {1}", entry.Key, entry.Value);
        }

        static void Mp4ToAac(string input, string output)
        {
            using (Stream mp4 = File.OpenRead(input))
            using (Stream aac = File.Create(output))
            {
                int tags = AacConverter.Convert(mp4, aac);
                Console.WriteLine("{0}: {1} AAC frames, {2} bytes", output, tags - 1, aac.Length);
            }
        }

        static void Faster()
        {
            PlantInfo rose = new PlantInfo { PlantID = 7, PlantName = "rose", PlantHP = 90 };
            PlantInfo sameId = new PlantInfo { PlantID = 7, PlantName = "rose, refreshed", PlantHP = 40 };
            PlantInfo tulip = new PlantInfo { PlantID = 8, PlantName = "tulip" };
            Console.WriteLine("rose equals refreshed rose (same PlantID): {0}", rose.Equals(sameId));
            Console.WriteLine("rose equals tulip: {0}", rose.Equals(tulip));

            XmlSerializer serializer = new XmlSerializer(typeof(PlantInfo));
            StringWriter xml = new StringWriter();
            serializer.Serialize(xml, rose);
            PlantInfo copy = (PlantInfo)serializer.Deserialize(new StringReader(xml.ToString()));
            Console.WriteLine("after XML round trip: PlantID {0}, PlantName {1}, equals rose: {2}",
                copy.PlantID, copy.PlantName ?? "(not kept)", copy.Equals(rose));
            Console.WriteLine("list [rose] contains the copy: {0}", new List<PlantInfo> { rose }.Contains(copy));

            UserInfo alice = new UserInfo { UserID = 3000000000L, UserName = "alice", Money = 10 };
            UserInfo aliceLater = new UserInfo { UserID = 3000000000L, UserName = "alice", Money = 99 };
            UserInfo bob = new UserInfo { UserID = 42, UserName = "bob" };
            Console.WriteLine("alice equals alice later: {0}", alice.Equals(aliceLater));
            Console.WriteLine("alice equals bob: {0}", alice.Equals(bob));
        }
    }
}

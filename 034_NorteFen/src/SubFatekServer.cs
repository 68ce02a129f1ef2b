/*
 * Runs a read/write polling cycle against a device over ASCII frames made of STX (0x02), a text
 * body beginning with the station number as two hex digits and a two-character command, an LRC
 * from Function.BuildLRC, and ETX (0x03). GetDevice fills ServerItems from an encrypted XML file,
 * CreateGroupTemp binds client groups to those items, and the group handlers flag items for
 * reading or writing. OperationAddress sends one frame per call and Operation_Complete applies the
 * reply. OperationFlag marks items done within a phase, and when none are pending isReadOrWrite
 * flips between block reads and random writes of up to 32 items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DeviceServiceEx.Device;
using System.Text.RegularExpressions;
using System.Threading;
using System.IO.Ports;
using DeviceCommon.Log;
using DeviceCommon;
using NorteFen.Groups;
namespace NorteFen
{
    /// <summary>
    /// Works on the inherited ServerItems, ListServerItems, SubGroups, lockWrite, the two timers
    /// and isReadOrWrite; the overrides here supply the frame layouts, the XML point loading and
    /// the per-phase polling steps.
    /// </summary>
    public  class SubFatekServer:SubTypeServer
    {
        /// <summary>
        /// Item chosen as the start of the current frame; OperationAddress overwrites it on every
        /// call, and the reply handler works from the one carried in NetCallback.StartItem instead.
        /// </summary>
        Model.Item StartItem;
        public SubFatekServer(DeviceServiceEx.Device.DeviceServer DeviceServer) : base (DeviceServer)
        {

        }
        /// <summary>
        /// Bit Read DataBuild
        /// </summary>
        /// <param name="DeviceServer"></param>
        /// <param name="StartItem"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        internal override byte[] BuildReadBit(DeviceServiceEx.Device.DeviceServer DeviceServer,  Model.Item StartItem,out int Length)
        {
            // Builds a block bit read (command 44) starting at StartItem and, as a side effect,
            // sets StartItem.OperationLength to the number of bits requested; ReturnReadBit and
            // Operation_Complete later use that length to decide which items the reply covers.
            try
            {
                // X, Y, T and C share one window that ends at 256: a start of X0010 gives 256 - 10
                // = 246 points.
                if (StartItem.AddressType == "X" || StartItem.AddressType == "Y" || StartItem.AddressType == "T" || StartItem.AddressType == "C")
                {
                    // The test is true for any AddressNumber above 0; a start of 0 falls to the
                    // else branch and asks for 256, which the cap below lowers to 255.
                    if (StartItem.AddressNumber + 256 > 256)
                    {
                        StartItem.OperationLength = 256 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 256;
                    }
                }
                else if (StartItem.AddressType == "M")
                {

                    // M reads stop at 2002: the test is true from M1746 on, so M1800 gives 2002 -
                    // 1800 = 202, while M0100 gives 256 before the cap.
                    if (StartItem.AddressNumber + 256 > 2001)
                    {
                        StartItem.OperationLength = 2002 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 256;
                    }


                }
                else if (StartItem.AddressType == "S")
                {

                    // S reads stop at 1000: from S0744 on the length is 1000 - AddressNumber, for
                    // example S0900 gives 100; lower starts ask for 256.
                    if (StartItem.AddressNumber + 256 > 999)
                    {
                        StartItem.OperationLength = 1000 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 256;
                    }

                }

                // Other address types keep whatever OperationLength the item already had. The cap
                // keeps the count within one byte, so ToString("X2") below yields two hex digits
                // for lengths from 0 to 255; 256 would print as "100".
                if (StartItem.OperationLength > 0xFF)
                {
                    StartItem.OperationLength = 0xFF;
                }
                // STX opens the frame and is part of the bytes the LRC is computed over.
                byte[] Header = new byte[1];
                Header[0] = 0x02;

                // The {0:00} and {1:00} specifiers have no effect on string arguments, so the body
                // is the station as two hex digits, "44", the length as two hex digits, the type
                // letter and the number padded to four decimal digits: station 1, X10, length 246
                // gives "0144F6X0010".
                string BodyStr = string.Format("{0:00}44{1:00}{2}{3}", DeviceServer.StationNo.ToString("X2"), StartItem.OperationLength.ToString("X2"), StartItem.AddressType, StartItem.AddressNumber.ToString().PadLeft(4, '0'));
             
                // Replies are decoded with Encoding.Default as well, so request and reply text go
                // through the same code page.
                byte[] Body = System.Text.Encoding.Default.GetBytes(BodyStr);

                byte[] HB = new byte[Header.Length + Body.Length];
                Header.CopyTo(HB, 0);
                Body.CopyTo(HB, Header.Length);

                // The LRC covers STX plus body but not ETX, and is placed between the body and
                // ETX.
                byte[] CRC = Function.GetIns().BuildLRC(HB);

                byte[] Foot = new byte[1];
                Foot[0] = 0x03;
                // Final frame order is STX, body, LRC, ETX.
                byte[] Sendresult = new byte[HB.Length + CRC.Length + Foot.Length];

                HB.CopyTo(Sendresult, 0);
                CRC.CopyTo(Sendresult, HB.Length);
                Foot.CopyTo(Sendresult, HB.Length + CRC.Length);


                // Returned through Length and stored by OperationAddress in NetCallback.Length;
                // for 246 bits it is (246 + 9) * 2 = 510.
                Length = (StartItem.OperationLength + 9) * 2;
                return Sendresult;


            }
            catch (Exception ex)
            {
                // On any exception the caller gets an empty frame and Length 18, and the error is
                // logged.
                Length = 18;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Nortefen);
                return new byte[0];
            }
        }
        /// <summary>
        /// Turns a bit-read reply into one Model.Item per returned bit. The reply is read as text:
        /// characters from index 6 onward are bit values, one character per point, numbered upward
        /// from StartItem.AddressNumber.
        /// </summary>
        internal override List<Model.Item> ReturnReadBit(byte[] recdata, Model.Item StartItem,out int Errors)
        {
            try
            {
                List<Model.Item> errorlist;
                errorlist = new List<Model.Item>();
                string strdata = System.Text.Encoding.Default.GetString(recdata);
                // A reply counts as good only if it has more than seven characters and the
                // character at index 5 is '0'; anything else returns an empty list with Errors
                // 100.
                if (strdata.Length > 7 && strdata[5]=='0')
                {
                    Errors = 0;
                    Model.Item returnitem;
                    // The last three characters are left out of the data; with a 12-character
                    // reply, indexes 6 to 8 are read.
                    for (int i = 6; i < strdata.Length-3; i++)
                    {

                        // Characters beyond the requested OperationLength are skipped, so a longer
                        // reply cannot create items past the window: with OperationLength 2, only
                        // indexes 6 and 7 are used.
                        if (StartItem.OperationLength > i - 6)
                        {
                            returnitem = new Model.Item();

                            returnitem.AddressType = StartItem.AddressType;
                            returnitem.AddressNumber = StartItem.AddressNumber + (i - 6);
                            // Address is rebuilt as type plus four-digit number, for example X
                            // with 11 gives "X0011", the same padding as the request.
                            returnitem.Address = returnitem.AddressType + returnitem.AddressNumber.ToString().PadLeft(4, '0');
                            // Value holds the raw char, such as '1', not a number or a bool.
                            returnitem.Value = strdata[i];
                            errorlist.Add(returnitem);

                        }
                    }
                }
                else
                {
                    // The list stays empty, which Operation_Complete treats as no data, so the
                    // items stay pending.
                    Errors = 100;
                }
                return errorlist;
            }
            catch (Exception ex)
            {
                // Exceptions give Errors 0 and a null list; callers must check for null as well as
                // for an empty list.
                Errors = 0;

                Log.GetIns().WriteErrorLog(ex, Log.LogType.Nortefen);
                return null;
            }
        }
        /// <summary>
        /// Byte Read DataBuild
        /// </summary>
        /// <param name="DeviceServer"></param>
        /// <param name="StartItem"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        internal override byte[] BuildReadByte(DeviceServiceEx.Device.DeviceServer DeviceServer,Model.Item StartItem,out int Length)
        {
            // Builds a block word read (command 46) for D or R registers, setting
            // StartItem.OperationLength to the number of words, at most 64.
            try
            {
                // D reads stop at 4096: from D4031 on the length is 4096 - AddressNumber, so D4050
                // asks for 46 words; lower starts ask for 64.
                if (StartItem.AddressType == "D")
                {

                    if (!(StartItem.AddressNumber + 64 < 4095))
                    {
                        StartItem.OperationLength = 4096 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 64;
                    }
                    
                }
                else if (StartItem.AddressType == "R")
                {
                    // R reads stop at 8072: from R8007 on the length is 8072 - AddressNumber, for
                    // example R8050 gives 22.
                    if (!(StartItem.AddressNumber + 64 < 8071))
                    {
                        StartItem.OperationLength = 8072 - StartItem.AddressNumber;
                    }
                    else
                    {
                        StartItem.OperationLength = 64;
                    }
                }
                else
                {
                    // Any other type requests zero words, which gives a Length of 18 below and a
                    // reply substring of zero characters.
                    StartItem.OperationLength = 0;
                }

                byte[] Header = new byte[1];
                Header[0] = 0x02;

                // Same layout as the bit read but with a five-digit number: station 1, D100, 64
                // words gives "014640D00100".
                string BodyStr = string.Format("{0:00}46{1:00}{2}{3}", DeviceServer.StationNo.ToString("X2"), StartItem.OperationLength.ToString("X2"), StartItem.AddressType, StartItem.AddressNumber.ToString().PadLeft(5, '0'));
            
                byte[] Body = System.Text.Encoding.Default.GetBytes(BodyStr);

                byte[] HB = new byte[Header.Length + Body.Length];
                Header.CopyTo(HB, 0);
                Body.CopyTo(HB, Header.Length);

                byte[] CRC = Function.GetIns().BuildLRC(HB);

                byte[] Foot = new byte[1];
                Foot[0] = 0x03;
                byte[] Sendresult = new byte[HB.Length + CRC.Length + Foot.Length];

                HB.CopyTo(Sendresult, 0);
                CRC.CopyTo(Sendresult, HB.Length);
                Foot.CopyTo(Sendresult, HB.Length + CRC.Length);


                // Each word is four characters, so 64 words give (64 * 4 + 9) * 2 = 530.
                Length = (StartItem.OperationLength * 4 + 9) * 2;
                return Sendresult;


            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Nortefen);
                // On any exception the caller gets an empty frame and Length 18, and the error is
                // logged.
                Length = 18;
                return new byte[0];
            }
        }
        /// <summary>
        /// Turns a word-read reply into one Model.Item per four-character word, numbered upward
        /// from StartItem.AddressNumber, keeping the word text as the Value string.
        /// </summary>
        internal override List<Model.Item> ReturnReadByte(byte[] recdata, Model.Item StartItem,out int Errors)
        {
            try
            {
                List<Model.Item> errorlist;
                errorlist = new List<Model.Item>();
                string strdata = System.Text.Encoding.Default.GetString(recdata);
                // Same status test as ReturnReadBit: more than seven characters and '0' at index
                // 5.
                if (strdata.Length > 7 && strdata[5]=='0')
                {
                    Errors = 0;
                    // Takes exactly OperationLength * 4 characters after index 6; a reply shorter
                    // than that throws, which lands in the catch and returns null.
                    string regstr = strdata.Substring(6, StartItem.OperationLength * 4);
                    // The pattern formats to \w{4}, so "00FF0012" splits into "00FF" and "0012"; a
                    // character that is not a letter, digit or underscore is skipped by the
                    // matching and shifts the groups after it.
                    Match[] results = Regex.Matches(regstr, string.Format(@"\w{1}{0}{2}", 4, "{", "}")).Cast<Match>().ToArray();
                    Model.Item returnitem;

                    for (int i = 0; i < results.Length; i++)
                    {
                        returnitem = new Model.Item();

                        returnitem.AddressType = StartItem.AddressType;
                        returnitem.AddressNumber = StartItem.AddressNumber + i;
                        // Read items get a five-digit address such as D00100, while items loaded
                        // by GetDevice keep the configured text, so Operation_Complete matches
                        // replies by AddressType and AddressNumber rather than by Address.
                        returnitem.Address = returnitem.AddressType + returnitem.AddressNumber.ToString().PadLeft(5, '0');
                        returnitem.Value = results[i].ToString();
                        errorlist.Add(returnitem);

                    }
                }
                else
                {
                    // Status failure: the list stays empty and Errors is 100.
                    Errors = 100;
                }
                return errorlist;
            }
            catch (Exception ex)
            {
                // Exceptions give Errors 0 and a null list.
                Errors = 0;

                Log.GetIns().WriteErrorLog(ex, Log.LogType.Nortefen);
                return null;
            }
        }
        /// <summary>
        /// Bit Write DataBuild
        /// </summary>
        /// <param name="DeviceServer"></param>
        /// <param name="netCallBack"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        internal override byte[] BuildWriteBit(DeviceServiceEx.Device.DeviceServer DeviceServer,Model.NetCallback netCallBack, out int Length)
        {
            // Returns an empty frame with Length 0; OperationAddress builds every write through
            // BuildWriteRandom instead.
            Length = 0;
            return new byte[0];
        }
        internal override List<Model.Item> ReturnWriteBit(byte[] recdata, Model.NetCallback netCallBack,out int Errors)
        {
            // Reports Errors 100 and no items.
            Errors = 100;
            return null;
        }
        internal override byte[] BuildWriteRandomBit(DeviceServiceEx.Device.DeviceServer DeviceServer,Model.NetCallback netCallBack,out int Length)
        {
            Length = 0;
            return new byte[0];
        }
        internal override List<Model.Item> ReturnWriteRandomBit(byte[] recdata, Model.NetCallback netCallBack,out int Errors)
        {
            Errors = 100;
            return null;
        }
        /// <summary>
        /// Byte Write
        /// </summary>
        /// <param name="DeviceServer"></param>
        /// <param name="netCallBack"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        internal override byte[] BuildWriteByte(DeviceServiceEx.Device.DeviceServer DeviceServer,Model.NetCallback netCallBack, out int Length)
        {
            // Like the other write builders here, returns no frame; word writes are also sent
            // through BuildWriteRandom.
            Length = 0;
            return new byte[0];
        }
        internal override List<Model.Item> ReturnWriteByte(byte[] recdata, Model.NetCallback netCallBack,out int Errors)
        {
            Errors = 100;
            return null;
        }
        internal override byte[] BuildWriteRandomByte(DeviceServiceEx.Device.DeviceServer DeviceServer,Model.NetCallback netCallBack,out int Length)
        {
            Length = 0;
            return new byte[0];
        }
        internal override List<Model.Item> ReturnWriteRandomByte(byte[] recdata, Model.NetCallback netCallBack,out int Errors)
        {
            Errors = 100;
            return null;
        }

        /// <summary>
        /// Bit&Byte Write DataBuild
        /// </summary>
        /// <param name="DeviceServer"></param>
        /// <param name="netCallBack"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        internal byte[] BuildWriteRandom(DeviceServiceEx.Device.DeviceServer DeviceServer,Model.NetCallback netCallBack, out int Length)
        {
            // Builds a random write (command 49) that carries every item of
            // netCallBack.ItemValues, bits and words together, each written as its address
            // followed by its value.
            try
            {
                // Bits (ItemType 0) get a four-digit number and words a five-digit one: Y5 with
                // Value 1 and D10 with Value "1234" give "Y00051D000101234". Value must already be
                // encoded by the caller.
                string WriteStr = string.Join("", netCallBack.ItemValues.Select(n => string.Format("{0}{1}{2}", n.AddressType, n.AddressNumber.ToString().PadLeft(n.ItemType == 0 ? 4 : 5, '0'), n.Value.ToString())));

                byte[] Header = new byte[1];
                Header[0] = 0x02;
                // The item count goes in as two hex digits; OperationAddress sends at most 32
                // items, which is "20".
                string BodyStr = string.Format("{0:00}49{1:00}{2}", DeviceServer.StationNo.ToString("X2"), netCallBack.ItemValues.Count.ToString("X2"), WriteStr);

                byte[] Body = System.Text.Encoding.Default.GetBytes(BodyStr);

                byte[] HB = new byte[Header.Length + Body.Length];
                Header.CopyTo(HB, 0);
                Body.CopyTo(HB, Header.Length);

                byte[] CRC = Function.GetIns().BuildLRC(HB);

                byte[] Foot = new byte[1];
                Foot[0] = 0x03;
                byte[] Sendresult = new byte[HB.Length + CRC.Length + Foot.Length];

                HB.CopyTo(Sendresult, 0);
                CRC.CopyTo(Sendresult, HB.Length);
                Foot.CopyTo(Sendresult, HB.Length + CRC.Length);

                // The length handed back is fixed at 18 however many items the frame carries.
                Length = 18;
                return Sendresult;
            }
            catch (Exception ex)
            {
                // On failure Length is 2 and the frame is empty; OperationAddress still passes it
                // to the send call when connected.
                Length = 2;
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Nortefen);
                return new byte[0];
            }
        }
        /// <summary>
        /// Checks a write acknowledgement and, if it is good, returns copies of the items that were
        /// sent so Operation_Complete can mark them written.
        /// </summary>
        internal List<Model.Item> ReturnWriteRandom(byte[] recdata, Model.NetCallback netCallBack,out int Errors)
        {
            try
            {
                List<Model.Item> errorlist;
                errorlist = new List<Model.Item>();
                string strdata = System.Text.Encoding.Default.GetString(recdata);
                // Only an exactly nine-character reply with '0' at index 5 counts as success; any
                // other length gives Errors 100 and an empty list.
                if (strdata.Length == 9 && strdata[5]=='0')
                {
                    Errors = 0;
                    Model.Item returnitem;
                    for (int i = 0; i < netCallBack.ItemValues.Count; i++)
                    {
                        returnitem = new Model.Item();
                        returnitem.ItemType = netCallBack.ItemValues[i].ItemType;
                        returnitem.AddressType = netCallBack.ItemValues[i].AddressType;
                        returnitem.AddressNumber = netCallBack.ItemValues[i].AddressNumber;
                        // This address is type plus unpadded number, e.g. D with 10 gives "D10";
                        // Operation_Complete compares type and number, not this string.
                        returnitem.Address = returnitem.AddressType + returnitem.AddressNumber;
                        // WriteValue is carried over so Operation_Complete can compare it with the
                        // current WriteValue of the stored item.
                        returnitem.WriteValue = netCallBack.ItemValues[i].WriteValue;
                        errorlist.Add(returnitem);

                    }
                }
                else
                {
                    Errors = 100;
                }
                return errorlist;
            }
            catch (Exception ex)
            {
                // Exceptions give Errors 0 and a null list.
                Errors = 0;

                Log.GetIns().WriteErrorLog(ex, Log.LogType.Nortefen);
                return null;
            }
        }
        /// <summary>
        /// Protocol Servers
        /// </summary>
        /// <param name="DeviceServer"></param>
        internal override void GetDevice(DeviceServiceEx.Device.DeviceServer DeviceServer)
        {
            // Rebuilds ListServerItems for this server from the encrypted configuration and adds
            // its points to ServerItems, splitting each Long point into two consecutive word
            // items.
            try
            {
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                // The configuration file is read from the application base directory.
                string fileName = AppDomain.CurrentDomain.BaseDirectory + "\\NorteFen.van";
                document = new System.Xml.XmlDocument();
                // Decrypt returns the XML text, which is loaded through InnerXml; a failure
                // anywhere in the load is logged under DeviceConfig and keeps whatever was built
                // up to that point.
                String dataEncode = FileEncryptDecrypt.Decrypt(fileName, "<DECRYPTION-KEY>");
                document.InnerXml = dataEncode;
                System.Xml.XmlElement root = document.DocumentElement;
                System.Xml.XmlNodeList servernodelist = root.GetElementsByTagName("Device");
                // Only ListServerItems is cleared; ServerItems keeps earlier entries, and the
                // Address checks below keep a configured address from being added twice.
                ListServerItems.Clear();
                //Server
                foreach (System.Xml.XmlNode servernode in servernodelist)
                {
                    // Only Device elements whose Name matches DeviceServer.ServerName are loaded;
                    // each matching element adds its own server.
                    if (servernode.Attributes["Name"] != null && servernode.Attributes["Name"].Value == DeviceServer.ServerName)
                    {
                        Server<Group<DeviceServiceEx.Device.Item>> device = new Server<Group<DeviceServiceEx.Device.Item>>();
                        device.ListItems = new List<Group<DeviceServiceEx.Device.Item>>();
                         if (servernode.Attributes["Name"] != null) device.ServerName = servernode.Attributes["Name"].Value;
                        if (servernode.Attributes["RemoteIP"] != null) device.RemoteIP = servernode.Attributes["RemoteIP"].Value;
                        // Numeric attributes use int.Parse, so a non-numeric value throws and ends
                        // the whole load at the catch.
                        if (servernode.Attributes["RemotePort"] != null) device.RemotePort = int.Parse(servernode.Attributes["RemotePort"].Value);
                        if (servernode.Attributes["LocalIP"] != null) device.LocalIP = servernode.Attributes["LocalIP"].Value;
                        if (servernode.Attributes["LocalPort"] != null) device.LocalPort = int.Parse(servernode.Attributes["LocalPort"].Value);
                        if (servernode.Attributes["StationNo"] != null) device.StationNo = int.Parse(servernode.Attributes["StationNo"].Value);
                        if (servernode.Attributes["PortName"] != null) device.PortName = servernode.Attributes["PortName"].Value;
                        if (servernode.Attributes["BaudRate"] != null) device.BaudRate = int.Parse(servernode.Attributes["BaudRate"].Value);
                        if (servernode.Attributes["Parity"] != null)
                        {
                            Parity parity;
                            // Enum attributes use TryParse, so an unknown value leaves the
                            // property at its default instead of failing the load.
                            var binresult = Enum.TryParse<Parity>(servernode.Attributes["Parity"].Value, out parity);
                            if (binresult)
                            {
                                device.Parity = parity;
                            }

                        }
                        if (servernode.Attributes["DataBits"] != null) device.DataBits = int.Parse(servernode.Attributes["DataBits"].Value);
                        if (servernode.Attributes["StopBits"] != null)
                        {
                            StopBits sss;
                            var binresult = Enum.TryParse<StopBits>(servernode.Attributes["StopBits"].Value, out sss);
                            if (binresult)
                            {
                                device.StopBits = sss;
                            }

                        }
                        if (servernode.Attributes["Model"] != null)
                        {
                            DeviceServiceEx.Model.PLCModelEnum pmEnum;
                            var binresult = Enum.TryParse<DeviceServiceEx.Model.PLCModelEnum>(servernode.Attributes["Model"].Value, out pmEnum);
                            if (binresult)
                            {
                                device.PMEnum = pmEnum;
                            }


                        }
                        if (servernode.Attributes["Protocol"] != null)
                        {
                            DeviceServiceEx.Model.DeviceDriverTypeEnum ddtenm;
                            var binresult = Enum.TryParse<DeviceServiceEx.Model.DeviceDriverTypeEnum>(servernode.Attributes["Protocol"].Value, out ddtenm);
                            if (binresult)
                            {
                                device.DDTEnum = ddtenm;
                            }

                        }

                       
                        System.Xml.XmlNodeList GroupNodeList = servernode.ChildNodes;


                        // Every loaded server gets a _RealTime group holding the _NoError item.
                        Group<DeviceServiceEx.Device.Item> systemgroup = new Group<DeviceServiceEx.Device.Item>();
                        systemgroup.ListItems = new List<DeviceServiceEx.Device.Item>();
                        systemgroup.Name = "_RealTime";



                        DeviceServiceEx.Device.Item systemitem =new DeviceServiceEx.Device.Item();
                        var ItemModel = new Model.Item();
                        ItemModel.Name = "_NoError";
                        systemitem.Path = systemgroup.Name + "." + ItemModel.Name;
                        systemitem.Name = "_NoError";
                        systemgroup.ListItems.Add(systemitem);
                        // SystemFlag keeps this model out of the polling queries, which all filter
                        // on !SystemFlag.
                        ItemModel.SystemFlag = true;

                        ItemModel.ItemType = 0;
                        ServerItems.Add(ItemModel);

                        device.ListItems.Add(systemgroup);

                        //Group
                        foreach (System.Xml.XmlNode Groupnode in GroupNodeList)
                        {
                            // Every child node of the Device element is treated as a group, and
                            // every child of a group as an item.
                            Group<DeviceServiceEx.Device.Item> group = new Group<DeviceServiceEx.Device.Item>();
                            group.ListItems = new List<DeviceServiceEx.Device.Item>();
                            if (Groupnode.Attributes["Name"] != null) group.Name = Groupnode.Attributes["Name"].Value;

                            System.Xml.XmlNodeList ItemNodeList = Groupnode.ChildNodes;


                            //Item
                            foreach (System.Xml.XmlNode itemnode in ItemNodeList)
                            {

                                DeviceServiceEx.Device.Item item = new DeviceServiceEx.Device.Item();
                                ItemModel = new Model.Item();
                                if (itemnode.Attributes["Name"] != null) {
                                    ItemModel.Name = itemnode.Attributes["Name"].Value;
                                    // Path is built from device.Name, the group name and the item
                                    // name, and is the key CreateGroupTemp matches client items
                                    // against.
                                    ItemModel.Path = device.Name + "." + group.Name + "." + ItemModel.Name;
                                    item.Path = device.Name + "." + group.Name + "." + ItemModel.Name;
                                    item.Name = itemnode.Attributes["Name"].Value;
                                }
                                if (itemnode.Attributes["Address"] != null)
                                {
                                    ItemModel.Address = itemnode.Attributes["Address"].Value;
                                    item.Address = itemnode.Attributes["Address"].Value; 
                                }
                                // The first character is the address type and the rest the number:
                                // "D100" gives "D" and 100. An address of one character, or none,
                                // gives "" and 0.
                                ItemModel.AddressType = ItemModel.Address != null && ItemModel.Address.Length > 1 ? ItemModel.Address.Substring(0, 1) : "";
                                // A number part that is not an integer, such as "D1A", throws and
                                // ends the load.
                                ItemModel.AddressNumber = ItemModel.Address != null && ItemModel.Address.Length > 1 ? int.Parse(ItemModel.Address.Substring(1, ItemModel.Address.Length - 1)) : 0;
                                if (itemnode.Attributes["DataType"] != null)
                                {
                                    // Boolean points become bit items (ItemType 0), polled by
                                    // BuildReadBit.
                                    if (itemnode.Attributes["DataType"].Value == "Boolean")
                                    {
                                        ItemModel.ItemByte = 0;

                                        ItemModel.ItemType = 0;
                                        ItemModel.PathSort = 0;
                                        item.Byte = 0;
                                        // Only the first model for an address enters ServerItems,
                                        // so two configured names on one address share one polled
                                        // item.
                                        if (!ServerItems.Any(ii => ii.Address == ItemModel.Address))
                                        {
                                            ItemModel.SystemFlag = false;
                                            ServerItems.Add(ItemModel);
                                        }
                                    }
                                    else if (itemnode.Attributes["DataType"].Value == "Short")
                                    {
                                        // Short points are single word items (ItemType 1), polled
                                        // by BuildReadByte.
                                        ItemModel.ItemByte = 1;

                                        ItemModel.ItemType = 1;
                                        ItemModel.PathSort = 0;
                                        item.Byte = 1;
                                        if (!ServerItems.Any(ii => ii.Address == ItemModel.Address))
                                        {
                                            ItemModel.SystemFlag = false;
                                            ServerItems.Add(ItemModel);
                                        }

                                    }
                                    else if (itemnode.Attributes["DataType"].Value == "Long")
                                    {
                                        // Long points are two consecutive words; ItemByte stays 1
                                        // on both models while the device item gets Byte 2, which
                                        // CreateGroupTemp copies into the group items so that
                                        // WriteComplete splits the value.
                                        ItemModel.ItemByte = 1;

                                        ItemModel.ItemType = 1;
                                        ItemModel.PathSort = 0;
                                        item.Byte = 2;

                                        if (!ServerItems.Any(ii => ii.Address == ItemModel.Address))
                                        {
                                            ItemModel.SystemFlag = false;
                                            ServerItems.Add(ItemModel);
                                        }

                                        // Second model for the following word: a Long at D100 also
                                        // adds D101, with PathSort 1.
                                        var ItemModel_T = new Model.Item();
                                        ItemModel_T.Name = ItemModel.Name;
                                        ItemModel_T.Path = device.Name + "." + group.Name + "." + ItemModel.Name;
                                        ItemModel_T.AddressType = ItemModel.AddressType;
                                        ItemModel_T.AddressNumber = ItemModel.AddressNumber + 1;
                                        // The address is built as unpadded type and number, e.g.
                                        // "D101"; the group handlers find this item by AddressType
                                        // and AddressNumber + 1 rather than by this string.
                                        ItemModel_T.Address = ItemModel_T.AddressType + ItemModel_T.AddressNumber;
                                        ItemModel_T.ItemByte = ItemModel.ItemByte;

                                        ItemModel_T.ItemType = ItemModel.ItemType;
                                        ItemModel_T.PathSort = 1;
                                        if (!ServerItems.Any(ii => ii.Address == ItemModel_T.Address))
                                        {
                                            ItemModel_T.SystemFlag = false;
                                            ServerItems.Add(ItemModel_T);
                                        }

                                    }
                                }

                                // The item is added to the group even when DataType is missing or
                                // unknown; in that case no model is added to ServerItems.
                                group.ListItems.Add(item);

                            }
                            device.ListItems.Add(group);



                        }

                        ListServerItems.Add(device);
                    }


                }



            }
            catch (Exception ex)
            {
                // Errors are logged under DeviceConfig and the partly built lists are kept.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DeviceConfig);
            }
        }
        /// <summary>
        /// Runs for a subgroup read request: under lockWrite it sets ReadFlag on the passed items
        /// and on the first ServerItems entry with the same Address.
        /// </summary>
        internal override void CreateGroup_ReadComplete(Model.Item[]  ItemValues, object requestHandle)
        {
            try
            {
                lock (lockWrite)
                {
                    foreach (var itemv in ItemValues)
                    {
                        itemv.ReadFlag = true;
                        foreach (var item in ServerItems)
                        {

                            if (itemv.Address == item.Address)
                            {
                                // ItemByte here comes from the ServerItems model, which GetDevice
                                // sets to 0 or 1 for configured points, so Long words take this
                                // branch too.
                                if (item.ItemByte == 0 || item.ItemByte == 1 || item.ItemByte == 101)
                                {
                                    item.ReadFlag = true;
                                }

                                else if (item.ItemByte == 2 || item.ItemByte == 102)
                                {
                                    // For ItemByte 2 or 102 both words are flagged, but only if
                                    // the following non-system word of the same type exists.
                                    var list = ServerItems.Where(an => an.AddressType == item.AddressType && !an.SystemFlag && an.AddressNumber == item.AddressNumber + 1);

                                    var relist = list.FirstOrDefault();
                                    if (relist != null)
                                    {
                                        item.ReadFlag = true;
                                        relist.ReadFlag = true;
                                    }
                                }
                                // Only the first ServerItems entry with the matching Address is
                                // updated.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Nortefen);
            }
        }
        /// <summary>
        /// Runs for a subgroup write request: under lockWrite it copies each passed value into
        /// WriteValue of the matching ServerItems entry and sets WriteFlag, which the write phase
        /// of OperationAddress picks up.
        /// </summary>
        internal override void CreateGroup_WriteComplete(Model.Item[]  ItemValues, object requestHandle)
        {
            try
            {
                lock (lockWrite)
                {
                    foreach (var itemv in ItemValues)
                    {
                        itemv.WriteFlag = true;
                        foreach (Model.Item item in ServerItems)
                        {
                            if (itemv.Address == item.Address)
                            {
                                // ItemByte here is that of the passed item, which CreateGroupTemp
                                // copies from the configured Byte: 0 for Boolean, 1 for Short, 2
                                // for Long.
                                if (itemv.ItemByte == 0)
                                {
                                    item.WriteValue = itemv.Value;
                                    item.WriteFlag = true;
                                }
                                else if (itemv.ItemByte == 1 || itemv.ItemByte == 101)
                                {
                                    item.WriteValue = itemv.Value;
                                    item.WriteFlag = true;
                                }
                                else if (itemv.ItemByte == 2 || itemv.ItemByte == 102)
                                {
                                    // A two-word value needs the following word of the same type;
                                    // if it is missing, nothing is written for this item.
                                    var list = ServerItems.Where(an => an.AddressType == item.AddressType && !an.SystemFlag && an.AddressNumber == item.AddressNumber + 1);

                                    var relist = list.FirstOrDefault();
                                    if (relist != null)
                                    {
                                        // The value text is split into two four-character halves:
                                        // "12345678" puts "5678" on D100 and "1234" on D101. A
                                        // value shorter than eight characters throws and stops the
                                        // remaining items of this call.
                                        item.WriteValue = itemv.Value.ToString().Substring(4, 4);
                                        item.WriteFlag = true;
                                        relist.WriteValue = itemv.Value.ToString().Substring(0, 4);
                                        relist.WriteFlag = true;
                                    }
                                }



                                break;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Nortefen);
            }
        }
        /// <summary>
        /// Create Group
        /// </summary>
        /// <param name="Group"></param>
        /// <param name="GroupName"></param>
        /// <returns></returns>

        protected override  DeviceServiceEx.ISubGroup CreateGroupTemp(DeviceServiceEx.Device.Group<DeviceServiceEx.Device.Item> Group, string GroupName)
        {
            // Creates a SubFatekGroup for a client group unless the name already exists, fills its
            // Items with the configured Address and Byte for each path, hooks the read and write
            // handlers and registers it in SubGroups.
            try
            {
                // A duplicate name is logged and returns null without creating anything.
                if (ExistGroup(Group.Name))
                {
                    ArrayList infos = new ArrayList();
                    infos.Add(string.Format("{0} 组已存在", Group.Name));
                    Log.GetIns().WriteReadmeLog(infos, Log.LogType.V, "Exist");
                    return null;
                }

                // The new group receives the shared ServerItems list.
                SubGroup subgroup = new SubFatekGroup(Group.Write, Group.Read, Group.DataChange, Group.UpdateRate, Group.TransactionID, ServerItems);
                subgroup.DeviceGroup = Group;
                subgroup.GroupName = Group.Name;
                subgroup.Items = new List<Model.Item>();


                // The server is found by Name against DeviceServer.ServerName; if none matches,
                // the group is created with no items.
                var device = ListServerItems.Where(n => n.Name == DeviceServer.ServerName).FirstOrDefault();

                foreach (var item in Group.ListItems)
                {
                    if (device != null && device.ListItems != null)
                    {
                        // The first configured group that contains the item's Path is used.
                        var group = device.ListItems.Where(g => g.ListItems.Any(Ipath => Ipath.Path.Equals(item.Path))).FirstOrDefault();
                        if (group != null && group.ListItems != null && group.ListItems.Count > 0)
                        {
                            foreach (var i in group.ListItems)
                            {
                                if (i.Path == item.Path)
                                {
                                    // Address and Byte come from the configuration, not from the
                                    // client item.
                                    subgroup.Items.Add(new Model.Item() { Path = item.Path, ClientHandle = item.ClientHandle, DecimalDigit = item.DecimalDigit, Address = i.Address, ItemByte = i.Byte });
                                    // The configured Byte is also written back onto the client
                                    // item.
                                    item.Byte = i.Byte;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Paths that are not configured are only logged and left out of the
                            // group.
                            ArrayList infos = new ArrayList();
                            infos.Add(string.Format("{0}Server中不存在", item.Path));
                            Log.GetIns().WriteReadmeLog(infos, Log.LogType.V, "Exist");
                        }
                    }
                }

                // Handlers are attached only for the directions the group enables.
                if (Group.Write)
                {
                    subgroup.WriteComplete += new SubGroup.WriteCompleteEventHandler(CreateGroup_WriteComplete);
                }
                if (Group.Read)
                {
                    subgroup.ReadComplete += new SubGroup.ReadCompleteEventHandler(CreateGroup_ReadComplete);
                }
                // Registered groups are what ExistGroup checks on later calls.
                SubGroups.Add(subgroup);
                return subgroup;


            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DeviceConfig);
                return null;
            }

        }
        /// <summary>
        /// While Thread Run Mothod
        /// </summary>
        protected override void OperationAddress()
        {
            // Called on each polling tick; sends one frame for the current phase, or switches from
            // writing back to reading when nothing is left to write. The timeout timer is started
            // in finally whenever connected.
            try
            {
                #region 点位操作
                // isReadOrWrite true is the read phase.
                if (isReadOrWrite)
                {
                    // The start item is the lowest pending non-system address, ordered by
                    // AddressType text and then by number: with C5, D100 and X10 pending, C5 goes
                    // first.
                    StartItem = ServerItems.Where(Item => Item.OperationFlag == 0 && !Item.SystemFlag).OrderBy(Item => Item.AddressType).ThenBy(Item => Item.AddressNumber).FirstOrDefault();
                    if (StartItem != null)
                    {
                        int bl = 0;
                        byte[] Sendresult;
                        if (StartItem.ItemType == 0)
                        {
                            // The frame is built, and StartItem.OperationLength set, even when not
                            // connected; in that case nothing is sent.
                            Sendresult = BuildReadBit(DeviceServer, StartItem, out bl);
                            if (IsConnect)
                            {
                                // Only TCPIP_Client and UDP_Server send; UDP_Client and any other
                                // value send nothing.
                                switch (DeviceServer.DDTEnum)
                                {
                                    case DeviceServiceEx.Model.DeviceDriverTypeEnum.TCPIP_Client:
                                        netTcpClientOperation.Send(this.DeviceServer, new NorteFen.Model.NetCallback { StartItem = StartItem, Length = bl, OperationType = true }, Sendresult);
                                        break;
                                    case DeviceServiceEx.Model.DeviceDriverTypeEnum.UDP_Server:
                                        netUdpClientOperation.Send(this.DeviceServer, new NorteFen.Model.NetCallback { StartItem = StartItem, Length = bl, OperationType = true }, Sendresult);
                                        break;
                                    case DeviceServiceEx.Model.DeviceDriverTypeEnum.UDP_Client:
                                        break;
                                }
                            }
                        }
                        else if (StartItem.ItemType == 1)
                        {
                            // ItemType 1 items use a word read; items of any other ItemType are
                            // not sent.
                            Sendresult = BuildReadByte(DeviceServer, StartItem, out bl);
                            if (IsConnect)
                            {
                                switch (DeviceServer.DDTEnum)
                                {
                                    case DeviceServiceEx.Model.DeviceDriverTypeEnum.TCPIP_Client:
                                        netTcpClientOperation.Send(this.DeviceServer, new NorteFen.Model.NetCallback { StartItem = StartItem, Length = bl, OperationType = true }, Sendresult);
                                        break;
                                    case DeviceServiceEx.Model.DeviceDriverTypeEnum.UDP_Server:
                                        netUdpClientOperation.Send(this.DeviceServer, new NorteFen.Model.NetCallback { StartItem = StartItem, Length = bl, OperationType = true }, Sendresult);
                                        break;
                                    case DeviceServiceEx.Model.DeviceDriverTypeEnum.UDP_Client:
                                        break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // In the write phase only pending items with WriteFlag set are candidates.
                    StartItem = ServerItems.Where(Item => Item.OperationFlag == 0 && !Item.SystemFlag && Item.WriteFlag).OrderBy(Item => Item.AddressType).ThenBy(Item => Item.AddressNumber).FirstOrDefault();
                    NorteFen.Model.NetCallback netCallback = new NorteFen.Model.NetCallback();
                    netCallback.ItemValues = new List<NorteFen.Model.Item>();
                    if (StartItem != null)
                    {
                        // Same order as the start item, so StartItem is the first item of the
                        // frame.
                        foreach (var item in ServerItems.Where(iv => iv.OperationFlag == 0 && !iv.SystemFlag && iv.WriteFlag).OrderBy(s => s.AddressType).ThenBy(s => s.AddressNumber))
                        {
                            var SendItem = item;
                            // At most 32 items go into one frame; the rest stay pending and go out
                            // after this frame is acknowledged.
                            if (netCallback.ItemValues.Count < 32)
                            {
                                NorteFen.Model.Item newitem = new NorteFen.Model.Item();
                                newitem.Address = SendItem.Address;
                                newitem.AddressNumber = SendItem.AddressNumber;
                                newitem.AddressType = SendItem.AddressType;
                                newitem.ItemType = SendItem.ItemType;
                                // The value sent is kept, so the acknowledgement clears only a
                                // WriteFlag whose value has not changed since.
                                newitem.WriteValue = SendItem.WriteValue;
                                // The value encoding follows each item's own type: bits go as 0
                                // or 1, and word values are sent unchanged.
                                if (SendItem.ItemType == 0)
                                {
                                    // A bit value is sent as 1 or 0.
                                    bool value = false;
                                    bool success = bool.TryParse(SendItem.WriteValue == null ? "0" : SendItem.WriteValue.ToString(), out value);
                                    // "True" or "true" parse as booleans; otherwise only the text
                                    // "1" gives 1. A null WriteValue becomes "0" and is sent as 0,
                                    // and "on" also becomes 0.
                                    newitem.Value = success ? value ? 1 : 0 : Convert.ToString(SendItem.WriteValue) == "1" ? 1 : 0;
                                }
                                else if (SendItem.ItemType == 1)
                                {
                                    // A null word value is sent as "0000"; other values go as they
                                    // are, so their text length sets how many characters the frame
                                    // carries for them.
                                    newitem.Value = SendItem.WriteValue == null ? "0000" : SendItem.WriteValue;
                                }
                                netCallback.ItemValues.Add(newitem);
                            }
                            else
                            {
                                break;
                            }
                        }
                        netCallback.StartItem = StartItem;
                        int bl = 0;
                        // Length from BuildWriteRandom is 18, or 2 on failure.
                        byte[] Sendresult = BuildWriteRandom(DeviceServer, netCallback, out bl);
                        netCallback.Length = bl;
                        // OperationType false marks the callback as a write.
                        netCallback.OperationType = false;
                        if (IsConnect)
                        {
                            switch (DeviceServer.DDTEnum)
                            {
                                case DeviceServiceEx.Model.DeviceDriverTypeEnum.TCPIP_Client:

                                    netTcpClientOperation.Send(this.DeviceServer, netCallback, Sendresult);
                                    break;
                                case DeviceServiceEx.Model.DeviceDriverTypeEnum.UDP_Server:
                                    netUdpClientOperation.Send(this.DeviceServer, netCallback, Sendresult);
                                    break;
                                case DeviceServiceEx.Model.DeviceDriverTypeEnum.UDP_Client:
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Nothing is left to write: every item, system ones included, is set
                        // pending again and OperationLength is cleared before the read phase
                        // starts.
                        foreach (var item in ServerItems)
                        {
                            var SendItem = item;
                            SendItem.OperationFlag = 0;
                            SendItem.OperationLength = 0;
                        }
                        isReadOrWrite = !isReadOrWrite;
                        ArrayList infos = new ArrayList();
                        infos.Add("无点位需要写入");
                        Log.GetIns().WriteReadmeLog(infos, Log.LogType.V);
                        if (IsConnect)
                        {
                            // Starting OperationTimer here schedules the first read tick; on the
                            // other paths Operation_Complete restarts it after a reply.
                            OperationTimer.Start();
                        }
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DeviceConfig);
            }
            finally
            {
                // The timeout timer runs on every path while connected, including the switch back
                // to reading where no frame was sent.
                if (IsConnect)
                {
                    OperationTimerTimeout.Start();
                }
            }
        }

        /// <summary>
        /// Handles the reply to the last frame: stops the timeout timer, applies the reply to
        /// ServerItems for the current phase, switches phase when nothing is pending, and in
        /// finally restarts OperationTimer when connected.
        /// </summary>
        internal override void Operation_Complete(Object sender,  Model.NetCallback netCallback, byte[] data)
        {
            try
            {
                OperationTimerTimeout.Close();
                OperationTimerTimeout.Stop();

                #region 操作
                // When disconnected the reply is ignored, and the finally block restarts no timer
                // either.
                if (!IsConnect)
                {
                    return;
                }
                if (isReadOrWrite)
                {
                    List<Model.Item> returnitems;
                    int Errors;
                    // The parser is chosen by the ItemType of the StartItem carried in the
                    // callback.
                    if (netCallback.StartItem.ItemType == 0)
                    {
                        returnitems = ReturnReadBit(data,netCallback.StartItem, out Errors);
                        // An empty or null result returns early; the finally block still restarts
                        // OperationTimer, so the same items are read again on the next tick.
                        if (returnitems == null || returnitems.Count == 0)
                        {
                            return;
                        }
                    }
                    else
                    {
                        returnitems = ReturnReadByte(data, netCallback.StartItem, out Errors);
                        if (returnitems == null || returnitems.Count == 0)
                        {
                            return;
                        }
                    }
                    ArrayList infos = new ArrayList();
                    infos.Add(string.Format("获取成功点位{0}，长度{1}", netCallback.StartItem.Address, netCallback.StartItem.OperationLength));
                    Log.GetIns().WriteReadmeLog(infos, Log.LogType.V);
                    if (netCallback.StartItem != null && returnitems != null)
                    {
                        // Items are updated only inside the read window, meaning the same type
                        // with AddressNumber from the start up to start + OperationLength - 1, so
                        // start X10 with length 246 covers X10 to X255.
                        var Items = ServerItems.Where(Item => Item.OperationFlag == 0 && !Item.SystemFlag && Item.AddressType == netCallback.StartItem.AddressType && netCallback.StartItem.AddressNumber <= Item.AddressNumber && Item.AddressNumber < netCallback.StartItem.AddressNumber + netCallback.StartItem.OperationLength).OrderBy(Item => Item.AddressType).ThenBy(Item => Item.AddressNumber);
                        foreach (var item in Items)
                        {
                            var SendItem = item;
                            foreach (var rItem in returnitems)
                            {
                                var ReturnItem = rItem;
                                if (SendItem.AddressType == ReturnItem.AddressType && SendItem.AddressNumber == ReturnItem.AddressNumber)
                                {
                                    // Value and ReadValue both take the reply's value, and
                                    // OperationFlag 1 marks the item read for this phase.
                                    SendItem.Value = ReturnItem.Value;
                                    SendItem.ReadValue = ReturnItem.Value;
                                    SendItem.ReadFlag = false;
                                    SendItem.OperationFlag = 1;
                                    break;
                                }
                            }
                        }

                        // When no pending item remains, the read phase ends.
                        var Count = ServerItems.Where(Item => Item.OperationFlag == 0 && !Item.SystemFlag).Count();
                        if (Count > 0)
                        {
                        }
                        else
                        {
                            foreach (var item in ServerItems)
                            {
                                var SendItem = item;
                                // Items with WriteFlag set become pending for the write phase; all
                                // others are marked done.
                                if (!SendItem.WriteFlag)
                                {
                                    SendItem.OperationFlag = 1;
                                }
                                else
                                {
                                    SendItem.OperationFlag = 0;
                                }
                                SendItem.OperationLength = 0;
                            }
                            isReadOrWrite = !isReadOrWrite;
                        }
                    }
                }
                else
                {
                    int Errors;
                    List<Model.Item> returnitems;
                    // Write replies are checked by ReturnWriteRandom.
                    returnitems = ReturnWriteRandom(data, netCallback, out Errors);
                    if (returnitems == null || returnitems.Count == 0)
                    {
                        return;
                    }


                    if (netCallback.StartItem != null && returnitems != null)
                    {
                        lock (lockWrite)
                        {
                            // Items confirmed by the reply lose their WriteFlag and are marked
                            // handled, all under lockWrite, unless a WriteComplete changed their
                            // value after the frame was built: those stay flagged and go out in
                            // the next frame.
                            var Items = ServerItems.Where(Item => Item.OperationFlag == 0 && !Item.SystemFlag).OrderBy(Item => Item.AddressType).ThenBy(Item => Item.AddressNumber);
                            foreach (var item in Items)
                            {
                                var SendItem = item;
                                foreach (var rItem in returnitems)
                                {
                                    var ReturnItem = rItem;
                                    if (SendItem.AddressType == ReturnItem.AddressType && SendItem.AddressNumber == ReturnItem.AddressNumber && Equals(SendItem.WriteValue, ReturnItem.WriteValue))
                                    {
                                        SendItem.WriteFlag = false;
                                        SendItem.OperationFlag = 1;
                                        break;
                                    }
                                }
                            }
                        }
                        // When no item is left pending, the write phase ends.
                        var Count = ServerItems.Where(Item => Item.OperationFlag == 0 && !Item.SystemFlag).Count();
                        if (Count > 0)
                        {
                        }
                        else
                        {
                            foreach (var item in ServerItems)
                            {
                                var SendItem = item;
                                // All items, system ones included, go back to pending for the next
                                // read phase.
                                SendItem.OperationFlag = 0;
                                SendItem.OperationLength = 0;
                            }
                            isReadOrWrite = !isReadOrWrite;
                        }
                    }
                }
                #endregion

            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.DeviceConfig);
            }
            finally
            {

                if (IsConnect)
                {
                    // The base handler runs, ConnectionTimeOut is cleared and OperationTimer is
                    // restarted for the next tick, whichever branch ran above.
                    base.Operation_Complete(sender,netCallback,data);
                    ConnectionTimeOut = false;
                    OperationTimer.Start();
                }
            }
        }
    }
}

/*
 * Reads and writes tag values on S7 PLCs through the Snap7 client, for a host that sets the device
 * and tag properties and then calls Read, or passes a SendPack to Write. The composite DeviceID
 * string, made of IP, rack, slot, refresh count and ranges joined by '|', keys two lists: the live
 * connections in _DeviceList, which GetDevice opens on first use and drops once a device reaches
 * 10 failures, and the DeviceBlock byte caches in Devices. Read first brings the device's cached
 * data block, marker, output and input windows up to date with bulk reads, when the block is new
 * or after enough address changes. It then decodes the requested tag from a window that holds all
 * of its bytes, or else reads just those bytes from the PLC. Write always goes straight to the
 * PLC, encodes the value by tag type, and answers with a short status string. Successful reads
 * reset a device's BadCount, failed ones raise it, and _IsReading marks a Read in progress.
 */
namespace S7EthernetClient
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Linq;
    using Snap7;
    using System.Timers;
    using System.Net.Http;

    /// <summary>
    /// One instance serves any number of PLCs. Every Read names its target only through the
    /// DeviceID, TagAddress and TagType properties set just before the call, so one connection and
    /// one cache exist per distinct DeviceID string, not per driver. Read and Write share the
    /// connections in _DeviceList. Only Read uses and refreshes the byte caches in Devices.
    /// </summary>
    public class ATDriver : ATDriver_Server.IATDriver, IDisposable
    {
        /// <summary>
        /// Stopped, released and set back to null in Dispose when it is non-null.
        /// </summary>
        private System.Timers.Timer checkTimer;
        /// <summary>
        /// Starts as an empty string rather than null, and Read copies it as is into every SendPack
        /// it builds.
        /// </summary>
        protected string _ChannelAddress = "";
        protected string _ChannelName;
        protected string _DeviceName;
        /// <summary>
        /// _DeviceIP, _Rack, _Slot, _CountTimes and _Ranges are the five parts of the DeviceID
        /// property, which joins them with '|' and splits them back. Changing any one of them
        /// changes the key under which both a connection and a cache block are found.
        /// </summary>
        protected string _Ranges;
        /// <summary>
        /// Kept as text. Read parses the matching DeviceID part as an integer on every call to a
        /// device that already has a cache block, so a non-numeric value makes those reads fail
        /// through the catch block.
        /// </summary>
        protected string _CountTimes;
        /// <summary>
        /// The IP and rack parts are the ones Read compares when it decides that a new DeviceID
        /// replaces an older cache block for the same PLC.
        /// </summary>
        protected string _DeviceIP;
        protected string _Rack;
        protected string _Slot;
        protected string _TagName;
        /// <summary>
        /// Read takes the tag address and type from _TagAddress and _TagType, so the host must set
        /// TagAddress and TagType before each Read. Write ignores them and uses the fields of its
        /// SendPack argument instead.
        /// </summary>
        protected string _TagAddress;
        protected string _TagType;
        protected string _TagClientAccess;
        /// <summary>
        /// Default help text. Its examples are the address shapes that Read and Write parse: an
        /// area prefix, the block number after DB for data blocks, the byte offset in brackets and,
        /// for Bool only, the bit number after the dot.
        /// </summary>
        protected string _TagDescription = "DB2[0].6, MB[1].2, IB[5].1, QB[2].7 are Bit memory address formats \n DB2[0], MB[1], IB[5], QB[2] are Byte, Word, Short, Dword, Long, Float, Double memory addresses formats.";
        /// <summary>
        /// The DesignMode fields are plain storage behind the matching properties, kept apart from
        /// the runtime DeviceName, DeviceID and tag values that Read uses.
        /// </summary>
        protected string _DeviceNameDesignMode;
        protected string _DeviceIDDesignMode;
        protected string _TagNameDesignMode;
        protected string _TagClientAccessDesignMode;
        protected string _TagAddressDesignMode;
        protected string _TagTypeDesignMode;
        /// <summary>
        /// Backing field for the Error property. Read and Write report failure through a null
        /// result or a status string instead.
        /// </summary>
        protected ATDriver_Server.ErrorCodes _Error;
        /// <summary>
        /// Each control field keeps the control that its property getter built most recently. The
        /// getters build a new control on every access.
        /// </summary>
        protected UserControl _ctlChannelAddress;
        protected UserControl _ctlDeviceDesign;
        protected UserControl _ctlTagDesign;
        /// <summary>
        /// Byte caches, one DeviceBlock per DeviceID string. Read adds a block the first time it
        /// sees an ID and replaces an older block with the same IP and rack. It refreshes a block
        /// in bulk, and its decoders read tag bytes out of the block's arrays whenever the tag lies
        /// inside a cached window. The list is public, so code outside this class sees the same
        /// blocks.
        /// </summary>
        public List<DeviceBlock> Devices = new List<DeviceBlock>();
        /// <summary>
        /// Connections matched by the exact DeviceID string. GetDevice is the only code here that
        /// adds to this list or removes from it. Disconnect and Dispose walk the list but leave it
        /// as it is.
        /// </summary>
        protected List<Device> _DeviceList = new List<Device>();
        /// <summary>
        /// Read sets this at its start and clears it before each of its returns. GetDevice also
        /// clears it on every one of its return paths, and Read calls GetDevice straight after
        /// setting it. While the flag is true, a call to Read returns null at once.
        /// </summary>
        private bool _IsReading = false;

        /// <summary>
        /// Does no setup. Connections are made by GetDevice on the first Read or Write for a
        /// DeviceID, and cache blocks on the first Read.
        /// </summary>
        public ATDriver()
        {

        }

        /// <summary>
        /// Returns true without contacting any PLC. Per-device connections open inside GetDevice
        /// when a DeviceID is first used, so this call neither opens nor checks them.
        /// </summary>
        public bool Connect()
        {
            return true;
        }

        /// <summary>
        /// Calls Disconnect on each Device in list order and returns true. If one call throws, the
        /// loop stops there, the devices after it are not disconnected, and false is returned. The
        /// devices stay in _DeviceList, so a later Read or Write finds them again by ID and works
        /// with the same objects.
        /// </summary>
        public bool Disconnect()
        {
            try
            {
                foreach (Device dev in _DeviceList)
                {
                    dev.Disconnect();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the tag named by the current TagAddress and TagType on the device named by
        /// DeviceID, as text in SendPack.Value, or null on any failure. It works in three stages:
        /// get a live connection, bring that device's DeviceBlock up to date, then decode the tag
        /// from the cache or from a direct read of just its bytes.
        /// </summary>
        public ATDriver_Server.SendPack Read()
        {
            // Runs on every call, even a busy one, and before the busy check. It sits outside the
            // try block, so any exception it throws reaches the caller of Read instead of becoming
            // a null result.
            LicenseManagement.Instance.Start();
            // Busy guard. A call that arrives while the flag is true returns null straight away,
            // with no device lookup and no change to any failure count.
            if (!this._IsReading)
            {
                this._IsReading = true;
                // The request is copied into a new SendPack, so the rest of the method works from
                // one snapshot of the host's properties. The same object gets its Value filled in
                // and is returned on success.
                ATDriver_Server.SendPack sendPack = new ATDriver_Server.SendPack();
                sendPack.ChannelAddress = this.ChannelAddress;
                sendPack.DeviceID = this.DeviceID;
                sendPack.TagAddress = this._TagAddress;
                sendPack.TagType = this._TagType;
                try
                {
                    // GetDevice returns one of three things: a listed device, a newly created and
                    // connected device, or null once a listed device has reached 10 failures,
                    // which it removes and disposes first. Trace for a PLC that never answers,
                    // starting from a count of zero: calls 1 to 10 find it disconnected and raise
                    // the count to 10. Call 11 drops the device and returns null. Call 12 creates
                    // and connects a new Device. A reconnect is therefore tried on every eleventh
                    // call.
                    Device dev = GetDevice(sendPack.DeviceID);
                    if (dev == null)
                    {
                        this._IsReading = false;
                        return null;
                    }
                    // A Device without an S7Client counts as a failed read, like a disconnected
                    // one, so it also moves toward the drop at 10 and a fresh Device.
                    S7Client S7client = dev.S7Client;
                    if (S7client == null)
                    {
                        dev.BadCount++;
                        this._IsReading = false;
                        return null;
                    }
                    // No reconnect is tried here. A disconnected client only adds one to BadCount,
                    // and a new connection is opened only after GetDevice has dropped the device.
                    if (!S7client.Connected())
                    {
                        dev.BadCount++;
                        this._IsReading = false;
                        return null;
                    }
                    // No block exists for this exact DeviceID string, so this is the first read
                    // for it or its ID has changed. A block is built, and all of its windows are
                    // read in bulk straight away, before the tag is decoded.
                    if (!Devices.Exists(e => e.DeviceID == sendPack.DeviceID))
                    {
                        // A block whose IP and rack parts match this ID but whose full ID differs
                        // is dropped, for example after the refresh count or ranges part changes
                        // from A|0|1|5|R1 to A|0|1|5|R2. This leaves one block per IP and rack.
                        // FindIndex stops at the first match, so the list can hold no more than
                        // one such older block.
                        int index = Devices.FindIndex(x => x.DeviceID.Split('|')[0] == sendPack.DeviceID.Split('|')[0] && x.DeviceID.Split('|')[1] == sendPack.DeviceID.Split('|')[1]); // kiem index device cu 
                        if (index != -1) Devices.RemoveAt(index);
                        // The bulk reads below use each window's DB number, start byte, byte count
                        // and buffer as the block holds them once init has run on the new
                        // DeviceID.
                        DeviceBlock newDevice = new DeviceBlock();
                        newDevice.DeviceID = sendPack.DeviceID;
                        newDevice.init();
                        this.Devices.Add(newDevice);
                        // A new block counts this read toward its refresh counter and stores the
                        // address just requested in dichi_cu. The refresh logic in the else branch
                        // compares later addresses with that stored value.
                        newDevice.readCount++;
                        newDevice.dichi_cu = sendPack.TagAddress;
                        // The twenty bulk reads that follow all have the same shape. A window is
                        // fetched only when its byte count is above 1, so a window of one byte or
                        // fewer is never bulk read. Success sets BadCount to 0 and failure adds 1,
                        // so only failures after the last success remain. Example: fail, fail,
                        // succeed, fail leaves 1 more than 0, that is 1.
                        if (newDevice.DBNum1 > 1)
                        {
                            // Each check and request looks the device up again through GetDevice.
                            // If the link drops partway, the Connected checks skip the remaining
                            // windows without counting them as failures.
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                // DBRead fills DB1 with DBNum1 bytes of data block DBnumber1,
                                // starting at byte MinDBAdd1, so DB1[0] holds byte MinDBAdd1.
                                // newDevice.DeviceID is the same string as sendPack.DeviceID, so
                                // both lookups reach the same Device. Only a Snap7 result of 0
                                // counts as success.
                                if (GetDevice(newDevice.DeviceID).S7Client.DBRead(newDevice.DBnumber1, newDevice.MinDBAdd1, newDevice.DBNum1, newDevice.DB1) == 0) // read DB1
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    // The decoders keep no flag for each window, so a tag inside a
                                    // window whose bulk read failed is still served from that
                                    // buffer while the device's count stays below 10.
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        // The second DB window has its own block number, DBnumber2. Up to five
                        // different data blocks, or five separate ranges of one block, can
                        // therefore be cached per device.
                        if (newDevice.DBNum2 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.DBRead(newDevice.DBnumber2, newDevice.MinDBAdd2, newDevice.DBNum2, newDevice.DB2) == 0) //read DB2
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        // With all five DB windows configured, a new block costs up to five data
                        // block requests before any marker, output or input window is read.
                        if (newDevice.DBNum3 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.DBRead(newDevice.DBnumber3, newDevice.MinDBAdd3, newDevice.DBNum3, newDevice.DB3) == 0) // read DB3
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        if (newDevice.DBNum4 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.DBRead(newDevice.DBnumber4, newDevice.MinDBAdd4, newDevice.DBNum4, newDevice.DB4) == 0) // read DB4
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        // The fifth DB window is the last one the decoders test. A data block
                        // address outside all five windows is always fetched directly.
                        if (newDevice.DBNum5 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.DBRead(newDevice.DBnumber5, newDevice.MinDBAdd5, newDevice.DBNum5, newDevice.DB5) == 0) // read DB5
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        // The marker (M) area has no block number. MBRead takes start byte
                        // MinMBAdd1 and count MBNum1 and fills MB1, so MB1[i] holds marker byte
                        // MinMBAdd1 + i.
                        if (newDevice.MBNum1 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.MBRead(newDevice.MinMBAdd1, newDevice.MBNum1, newDevice.MB1) == 0) //read MB1
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        // Several M windows let separate stretches of marker memory be cached
                        // without reading the gap between them. For example, windows covering
                        // bytes 0 to 15 and 100 to 131 fetch 48 bytes rather than 132.
                        if (newDevice.MBNum2 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.MBRead(newDevice.MinMBAdd2, newDevice.MBNum2, newDevice.MB2) == 0) //read MB2
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        if (newDevice.MBNum3 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.MBRead(newDevice.MinMBAdd3, newDevice.MBNum3, newDevice.MB3) == 0) //read MB3
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        if (newDevice.MBNum4 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.MBRead(newDevice.MinMBAdd4, newDevice.MBNum4, newDevice.MB4) == 0) //read MB4
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        if (newDevice.MBNum5 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.MBRead(newDevice.MinMBAdd5, newDevice.MBNum5, newDevice.MB5) == 0) //read MB5
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        // Output (Q) windows are read with Snap7's ABRead. QB1 receives QBNum1
                        // bytes starting at output byte MinQBAdd1.
                        if (newDevice.QBNum1 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.ABRead(newDevice.MinQBAdd1, newDevice.QBNum1, newDevice.QB1) == 0) // read QB1
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        if (newDevice.QBNum2 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.ABRead(newDevice.MinQBAdd2, newDevice.QBNum2, newDevice.QB2) == 0) // read QB2
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        if (newDevice.QBNum3 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.ABRead(newDevice.MinQBAdd3, newDevice.QBNum3, newDevice.QB3) == 0) // read QB3
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        if (newDevice.QBNum4 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.ABRead(newDevice.MinQBAdd4, newDevice.QBNum4, newDevice.QB4) == 0) // read QB4
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        if (newDevice.QBNum5 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.ABRead(newDevice.MinQBAdd5, newDevice.QBNum5, newDevice.QB5) == 0) // read QB5
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        // Input (I) windows are read with Snap7's EBRead, using the same layout,
                        // so IB1[0] is input byte MinIBAdd1.
                        if (newDevice.IBNum1 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.EBRead(newDevice.MinIBAdd1, newDevice.IBNum1, newDevice.IB1) == 0) // read IB1
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        if (newDevice.IBNum2 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.EBRead(newDevice.MinIBAdd2, newDevice.IBNum2, newDevice.IB2) == 0) // read IB2
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        if (newDevice.IBNum3 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.EBRead(newDevice.MinIBAdd3, newDevice.IBNum3, newDevice.IB3) == 0) // read IB3
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        if (newDevice.IBNum4 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.EBRead(newDevice.MinIBAdd4, newDevice.IBNum4, newDevice.IB4) == 0) // read IB4
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        if (newDevice.IBNum5 > 1)
                        {
                            if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                            {
                                if (GetDevice(newDevice.DeviceID).S7Client.EBRead(newDevice.MinIBAdd5, newDevice.IBNum5, newDevice.IB5) == 0) // read IB5
                                {
                                    GetDevice(sendPack.DeviceID).BadCount = 0;
                                    this._IsReading = false;
                                }
                                else
                                {
                                    GetDevice(sendPack.DeviceID).BadCount++;
                                }
                            }
                        }
                        // Cleared again here, because the blocks above clear the flag only after a
                        // successful window read.
                        this._IsReading = false;
                        // The count is capped at 10 rather than left to grow. At 10, GetDevice
                        // removes and disposes the device on its next lookup, and a later call
                        // reconnects. Example: a count of 7 before this read plus four failed
                        // windows and no success gives 11, which is stored as 10.
                        if (GetDevice(sendPack.DeviceID).BadCount >= 10) //neu co loi doc //ket noi nhung ko doc dc data, no bao la disconnect
                        {
                            GetDevice(sendPack.DeviceID).BadCount = 10;
                        }
                    }
                    else
                    {
                        //nếu dia chi dang doc thay đổi thay đổi thì update lại block nhớ
                        DeviceBlock deviceBlock = Devices.Find(d => d.DeviceID == sendPack.DeviceID);
                        // dichi_cu holds the last address served through this block, and readCount
                        // moves on only when the requested address differs from it. Polling one
                        // tag over and over never triggers a refresh, while rotating through
                        // several tags does.
                        if (deviceBlock.dichi_cu != sendPack.TagAddress)
                        {
                            deviceBlock.readCount++;
                            deviceBlock.dichi_cu = sendPack.TagAddress;
                        }
                        // The refresh interval is the fourth DeviceID part, parsed on every call.
                        // Text that is not an integer throws FormatException, and the catch block
                        // then counts a failure and returns null.
                        deviceBlock.countTimes = Convert.ToInt32(sendPack.DeviceID.Split('|')[3]);
                        // Example with countTimes 3, readCount starting at 0, and tags A, B and C
                        // polled in turn: each call changes the address, readCount goes 1, 2, 3,
                        // and the third call resets it and rereads every window. A countTimes of 0
                        // or below refreshes on every call, even when the address is unchanged.
                        if (deviceBlock.readCount >= deviceBlock.countTimes) //update sau countTimes vong
                        {
                            // The counter is reset before the reads. Even a refresh in which every
                            // window fails therefore waits another countTimes address changes
                            // before the next try.
                            deviceBlock.readCount = 0;
                            // This repeats the twenty window reads of the new-block path against
                            // the existing block. Any change to the list of windows has to be made
                            // in both places.
                            if (deviceBlock.DBNum1 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    // DBRead overwrites the DB1 array in place, so the decode step
                                    // later in this same call sees the refreshed bytes without any
                                    // copying.
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.DBRead(deviceBlock.DBnumber1, deviceBlock.MinDBAdd1, deviceBlock.DBNum1, deviceBlock.DB1) == 0) // read DB1
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            if (deviceBlock.DBNum2 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.DBRead(deviceBlock.DBnumber2, deviceBlock.MinDBAdd2, deviceBlock.DBNum2, deviceBlock.DB2) == 0) //read DB2
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            if (deviceBlock.DBNum3 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.DBRead(deviceBlock.DBnumber3, deviceBlock.MinDBAdd3, deviceBlock.DBNum3, deviceBlock.DB3) == 0) // read DB3
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            if (deviceBlock.DBNum4 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.DBRead(deviceBlock.DBnumber4, deviceBlock.MinDBAdd4, deviceBlock.DBNum4, deviceBlock.DB4) == 0) // read DB4
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            if (deviceBlock.DBNum5 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.DBRead(deviceBlock.DBnumber5, deviceBlock.MinDBAdd5, deviceBlock.DBNum5, deviceBlock.DB5) == 0) // read DB5
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            // The marker windows refresh into the same MB1 to MB5 arrays that the
                            // decoders read. The order matches the new-block path: DB, then M,
                            // then Q, then I.
                            if (deviceBlock.MBNum1 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.MBRead(deviceBlock.MinMBAdd1, deviceBlock.MBNum1, deviceBlock.MB1) == 0) //read MB1
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            if (deviceBlock.MBNum2 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.MBRead(deviceBlock.MinMBAdd2, deviceBlock.MBNum2, deviceBlock.MB2) == 0) //read MB2
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            if (deviceBlock.MBNum3 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.MBRead(deviceBlock.MinMBAdd3, deviceBlock.MBNum3, deviceBlock.MB3) == 0) //read MB3
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            if (deviceBlock.MBNum4 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.MBRead(deviceBlock.MinMBAdd4, deviceBlock.MBNum4, deviceBlock.MB4) == 0) //read MB4
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            if (deviceBlock.MBNum5 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.MBRead(deviceBlock.MinMBAdd5, deviceBlock.MBNum5, deviceBlock.MB5) == 0) //read MB5
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            // Output windows refresh through ABRead into QB1 to QB5.
                            if (deviceBlock.QBNum1 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.ABRead(deviceBlock.MinQBAdd1, deviceBlock.QBNum1, deviceBlock.QB1) == 0) // read QB1
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            if (deviceBlock.QBNum2 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.ABRead(deviceBlock.MinQBAdd2, deviceBlock.QBNum2, deviceBlock.QB2) == 0) // read QB2
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            if (deviceBlock.QBNum3 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.ABRead(deviceBlock.MinQBAdd3, deviceBlock.QBNum3, deviceBlock.QB3) == 0) // read QB3
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            if (deviceBlock.QBNum4 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.ABRead(deviceBlock.MinQBAdd4, deviceBlock.QBNum4, deviceBlock.QB4) == 0) // read QB4
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            if (deviceBlock.QBNum5 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.ABRead(deviceBlock.MinQBAdd5, deviceBlock.QBNum5, deviceBlock.QB5) == 0) // read QB5
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            // Input windows refresh last, through EBRead into IB1 to IB5.
                            if (deviceBlock.IBNum1 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.EBRead(deviceBlock.MinIBAdd1, deviceBlock.IBNum1, deviceBlock.IB1) == 0) // read IB1
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            if (deviceBlock.IBNum2 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.EBRead(deviceBlock.MinIBAdd2, deviceBlock.IBNum2, deviceBlock.IB2) == 0) // read IB2
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            if (deviceBlock.IBNum3 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.EBRead(deviceBlock.MinIBAdd3, deviceBlock.IBNum3, deviceBlock.IB3) == 0) // read IB3
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            if (deviceBlock.IBNum4 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.EBRead(deviceBlock.MinIBAdd4, deviceBlock.IBNum4, deviceBlock.IB4) == 0) // read IB4
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            if (deviceBlock.IBNum5 > 1)
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    if (GetDevice(deviceBlock.DeviceID).S7Client.EBRead(deviceBlock.MinIBAdd5, deviceBlock.IBNum5, deviceBlock.IB5) == 0) // read IB5
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                    }
                                    else
                                    {
                                        GetDevice(sendPack.DeviceID).BadCount++;
                                    }
                                }
                            }
                            // Cleared here whether or not any window read succeeded during the
                            // refresh.
                            this._IsReading = false;
                            // Same cap as in the new-block path. It runs only when a refresh
                            // happened, so a call served purely from the cache neither raises the
                            // count nor caps it.
                            if (GetDevice(sendPack.DeviceID).BadCount >= 10) //neu co loi doc //ket noi nhung ko doc dc data, no bao la disconnect
                            {
                                GetDevice(sendPack.DeviceID).BadCount = 10;
                            }
                        }
                    }
                    // Looked up again because the new-block branch kept the block only in a local
                    // variable. This finds the block for this exact ID on both paths. If it were
                    // missing, the member accesses below would throw and the catch block would
                    // return null.
                    DeviceBlock resDevice = Devices.Find(d => d.DeviceID == sendPack.DeviceID);
                    // Bool tags decode one bit of one byte. Parsing DB2[0].6: splitting at '['
                    // gives DB2 and 0].6; dropping the first two characters of DB2 gives block 2;
                    // the text before ']' gives byte 0; the text after the first '.' gives bit 6.
                    if (sendPack.TagType == "Bool")
                    {
                        // TagDetail holds the block number, byte offset and bit number in slots 0,
                        // 1 and 2, and the non-DB branches leave slot 0 at zero. Convert.ToInt16
                        // limits each part to the short range, so an offset above 32767 throws
                        // OverflowException and ends in the catch block.
                        int[] TagDetail = new int[3];
                        byte[] byteData = new byte[1];
                        // The area is chosen by substring test in the order DB, MB, IB, QB, so any
                        // address containing DB anywhere is treated as a data block address. An
                        // address with none of the four prefixes falls through to the common
                        // failure exit at the end.
                        if (sendPack.TagAddress.Contains("DB"))
                        {
                            TagDetail[0] = Convert.ToInt16(sendPack.TagAddress.Split('[')[0].Substring(2));
                            TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                            TagDetail[2] = Convert.ToInt16(sendPack.TagAddress.Split('.')[1]);
                            //Try to get DBxx block number, if it is not on any devices then do chunky way read
                            if (resDevice.DBNum1 > 1 && TagDetail[0] == resDevice.DBnumber1 && TagDetail[1] >= resDevice.MinDBAdd1 && TagDetail[1] <= resDevice.MinDBAdd1 + resDevice.DBNum1 - 1)
                            {
                                // Entered when the block number and byte fall inside the first DB
                                // window. With DBnumber1 2, MinDBAdd1 10 and DBNum1 20, the window
                                // covers bytes 10 to 29, so DB2[15].3 lands here. If the count
                                // check fails, the else-if chain is already used up, and control
                                // reaches the failure exit without a direct read.
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // The offset from the window start indexes the cache: byte 15
                                    // minus start 10 gives DB1[5]. Only that one byte is copied
                                    // into byteData, so GetBitAt can work at position 0.
                                    byteData[0] = resDevice.DB1[TagDetail[1] - resDevice.MinDBAdd1];
                                    // S7.GetBitAt tests bit TagDetail[2] of the byte, where bit 0
                                    // is the least significant, and the result is sent as the text
                                    // 1 or 0. For example, byte 0x40 with bit 6 gives 1.
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    // Cache hits return without touching BadCount, so a run of
                                    // them neither clears nor raises the device's failure count.
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.DBNum2 > 1 && TagDetail[0] == resDevice.DBnumber2 && TagDetail[1] >= resDevice.MinDBAdd2 && TagDetail[1] <= resDevice.MinDBAdd2 + resDevice.DBNum2 - 1)
                            {
                                // A later window is tested only when the earlier ones do not
                                // contain the address. If two windows overlap, the lower-numbered
                                // one serves the tag.
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // DB2 here is the second cache buffer, indexed from MinDBAdd2,
                                    // and not data block number 2. The data block it holds is
                                    // DBnumber2.
                                    byteData[0] = resDevice.DB2[TagDetail[1] - resDevice.MinDBAdd2];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.DBNum3 > 1 && TagDetail[0] == resDevice.DBnumber3 && TagDetail[1] >= resDevice.MinDBAdd3 && TagDetail[1] <= resDevice.MinDBAdd3 + resDevice.DBNum3 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // DB3, DB4 and DB5 are the third to fifth cache buffers, each
                                    // indexed from its own window start in the same way.
                                    byteData[0] = resDevice.DB3[TagDetail[1] - resDevice.MinDBAdd3];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.DBNum4 > 1 && TagDetail[0] == resDevice.DBnumber4 && TagDetail[1] >= resDevice.MinDBAdd4 && TagDetail[1] <= resDevice.MinDBAdd4 + resDevice.DBNum4 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.DB4[TagDetail[1] - resDevice.MinDBAdd4];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.DBNum5 > 1 && TagDetail[0] == resDevice.DBnumber5 && TagDetail[1] >= resDevice.MinDBAdd5 && TagDetail[1] <= resDevice.MinDBAdd5 + resDevice.DBNum5 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.DB5[TagDetail[1] - resDevice.MinDBAdd5];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else
                            {
                                // No window holds the address, so only the one byte that contains
                                // the bit is read directly. If that read fails or the client is
                                // disconnected, the return is skipped and the failure exit at the
                                // end adds one to BadCount.
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    // DBRead of block TagDetail[0] at byte TagDetail[1] with
                                    // length 1 fills byteData[0]. For DB2[30].3 that is byte 30 of
                                    // block 2, and bit 3 is then tested.
                                    if (GetDevice(sendPack.DeviceID).S7Client.DBRead(TagDetail[0], TagDetail[1], 1, byteData) == 0)
                                    {
                                        if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                        // A direct read that succeeds clears the failure count,
                                        // just as a successful bulk read does.
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                        return sendPack;
                                    }
                                }
                            }
                        }
                        else if (sendPack.TagAddress.Contains("MB"))
                        {
                            // Marker addresses carry no block number, so only the bracketed byte
                            // and the bit after the dot are parsed. MB[1].2 gives byte 1, bit 2.
                            TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                            TagDetail[2] = Convert.ToInt16(sendPack.TagAddress.Split('.')[1]);
                            //Try to get DBxx block number, if it is not on any devices then do chunky way read
                            if (resDevice.MBNum1 > 1 && TagDetail[1] >= resDevice.MinMBAdd1 && TagDetail[1] <= resDevice.MinMBAdd1 + resDevice.MBNum1 - 1)
                            {
                                // Marker windows are matched on byte offset alone, from MinMBAdd1
                                // to MinMBAdd1 + MBNum1 - 1 inclusive. A window with start 0 and
                                // count 16 covers MB[0] to MB[15].
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // MB1 index 0 is marker byte MinMBAdd1. With a start of 4,
                                    // MB[6].0 reads MB1[2].
                                    byteData[0] = resDevice.MB1[TagDetail[1] - resDevice.MinMBAdd1];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.MBNum2 > 1 && TagDetail[1] >= resDevice.MinMBAdd2 && TagDetail[1] <= resDevice.MinMBAdd2 + resDevice.MBNum2 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // Second marker window, indexed from MinMBAdd2. It is
                                    // consulted only when the first window does not hold the byte.
                                    byteData[0] = resDevice.MB2[TagDetail[1] - resDevice.MinMBAdd2];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.MBNum3 > 1 && TagDetail[1] >= resDevice.MinMBAdd3 && TagDetail[1] <= resDevice.MinMBAdd3 + resDevice.MBNum3 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.MB3[TagDetail[1] - resDevice.MinMBAdd3];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.MBNum4 > 1 && TagDetail[1] >= resDevice.MinMBAdd4 && TagDetail[1] <= resDevice.MinMBAdd4 + resDevice.MBNum4 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.MB4[TagDetail[1] - resDevice.MinMBAdd4];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.MBNum5 > 1 && TagDetail[1] >= resDevice.MinMBAdd5 && TagDetail[1] <= resDevice.MinMBAdd5 + resDevice.MBNum5 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.MB5[TagDetail[1] - resDevice.MinMBAdd5];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else
                            {
                                // Direct read of the single marker byte when none of the five M
                                // windows holds it.
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    // MBRead with length 1 fills byteData[0] from marker byte
                                    // TagDetail[1].
                                    if (GetDevice(sendPack.DeviceID).S7Client.MBRead(TagDetail[1], 1, byteData) == 0)
                                    {
                                        if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                        return sendPack;
                                    }
                                }
                            }
                        }
                        else if (sendPack.TagAddress.Contains("IB"))
                        {
                            // Input addresses follow the marker pattern: IB[5].1 gives byte 5, bit
                            // 1.
                            TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                            TagDetail[2] = Convert.ToInt16(sendPack.TagAddress.Split('.')[1]);
                            //Try to get DBxx block number, if it is not on any devices then do chunky way read
                            if (resDevice.IBNum1 > 1 && TagDetail[1] >= resDevice.MinIBAdd1 && TagDetail[1] <= resDevice.MinIBAdd1 + resDevice.IBNum1 - 1)
                            {
                                // Input windows are tested in order IB1 to IB5 against MinIBAdd
                                // and IBNum, with the same inclusive bounds as the DB and M
                                // windows.
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // IB1[0] is input byte MinIBAdd1. With a start of 0, IB[5].1
                                    // reads IB1[5].
                                    byteData[0] = resDevice.IB1[TagDetail[1] - resDevice.MinIBAdd1];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.IBNum2 > 1 && TagDetail[1] >= resDevice.MinIBAdd2 && TagDetail[1] <= resDevice.MinIBAdd2 + resDevice.IBNum2 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.IB2[TagDetail[1] - resDevice.MinIBAdd2];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.IBNum3 > 1 && TagDetail[1] >= resDevice.MinIBAdd3 && TagDetail[1] <= resDevice.MinIBAdd3 + resDevice.IBNum3 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.IB3[TagDetail[1] - resDevice.MinIBAdd3];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.IBNum4 > 1 && TagDetail[1] >= resDevice.MinIBAdd4 && TagDetail[1] <= resDevice.MinIBAdd4 + resDevice.IBNum4 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.IB4[TagDetail[1] - resDevice.MinIBAdd4];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.IBNum5 > 1 && TagDetail[1] >= resDevice.MinIBAdd5 && TagDetail[1] <= resDevice.MinIBAdd5 + resDevice.IBNum5 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.IB5[TagDetail[1] - resDevice.MinIBAdd5];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else
                            {
                                // Fallback for an input byte outside every input window.
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    // EBRead with length 1 reads one byte of the input area.
                                    if (GetDevice(sendPack.DeviceID).S7Client.EBRead(TagDetail[1], 1, byteData) == 0)
                                    {
                                        if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                        return sendPack;
                                    }
                                }
                            }
                        }
                        else if (sendPack.TagAddress.Contains("QB"))
                        {
                            // Output addresses such as QB[2].7 give byte 2, bit 7. They are served
                            // from QB1 to QB5 or read with ABRead.
                            TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                            TagDetail[2] = Convert.ToInt16(sendPack.TagAddress.Split('.')[1]);
                            //Try to get DBxx block number, if it is not on any devices then do chunky way read
                            if (resDevice.QBNum1 > 1 && TagDetail[1] >= resDevice.MinQBAdd1 && TagDetail[1] <= resDevice.MinQBAdd1 + resDevice.QBNum1 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // QB1[0] is output byte MinQBAdd1. With a start of 2, QB[2].7
                                    // reads QB1[0].
                                    byteData[0] = resDevice.QB1[TagDetail[1] - resDevice.MinQBAdd1];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.QBNum2 > 1 && TagDetail[1] >= resDevice.MinQBAdd2 && TagDetail[1] <= resDevice.MinQBAdd2 + resDevice.QBNum2 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.QB2[TagDetail[1] - resDevice.MinQBAdd2];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.QBNum3 > 1 && TagDetail[1] >= resDevice.MinQBAdd3 && TagDetail[1] <= resDevice.MinQBAdd3 + resDevice.QBNum3 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.QB3[TagDetail[1] - resDevice.MinQBAdd3];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.QBNum4 > 1 && TagDetail[1] >= resDevice.MinQBAdd4 && TagDetail[1] <= resDevice.MinQBAdd4 + resDevice.QBNum4 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.QB4[TagDetail[1] - resDevice.MinQBAdd4];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.QBNum5 > 1 && TagDetail[1] >= resDevice.MinQBAdd5 && TagDetail[1] <= resDevice.MinQBAdd5 + resDevice.QBNum5 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.QB5[TagDetail[1] - resDevice.MinQBAdd5];
                                    if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else
                            {
                                // Fallback for an output byte outside every output window.
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    // ABRead with length 1 reads one byte of the output area.
                                    if (GetDevice(sendPack.DeviceID).S7Client.ABRead(TagDetail[1], 1, byteData) == 0)
                                    {
                                        if (S7.GetBitAt(byteData, 0, TagDetail[2])) sendPack.Value = "1"; else { sendPack.Value = "0"; }
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                        return sendPack;
                                    }
                                }
                            }
                        }
                    }
                    else if (sendPack.TagType == "Byte")
                    {
                        // Byte tags return the whole byte as unsigned decimal text from 0 to 255.
                        // A byte fits a window wherever its start byte fits, so the bounds match
                        // the Bool branch. Any text after a dot in the address is ignored, so
                        // DB2[0].6 read as Byte returns all of byte 0.
                        int[] TagDetail = new int[2];
                        byte[] byteData = new byte[1];
                        if (sendPack.TagAddress.Contains("DB"))
                        {
                            // DB2[0] parses to block 2 and byte 0, as in the Bool branch but with
                            // no bit.
                            TagDetail[0] = Convert.ToInt16(sendPack.TagAddress.Split('[')[0].Substring(2));
                            TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                            //Try to get DBxx block number, if it is not on any devices then do chunky way read
                            if (resDevice.DBNum1 > 1 && TagDetail[0] == resDevice.DBnumber1 && TagDetail[1] >= resDevice.MinDBAdd1 && TagDetail[1] <= resDevice.MinDBAdd1 + resDevice.DBNum1 - 1)
                            {
                                // The same count check as for Bool: the cached byte is used only
                                // while the device's failure count is below 10.
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.DB1[TagDetail[1] - resDevice.MinDBAdd1];
                                    // Formatted with the byte's default ToString, so 0xFF becomes
                                    // 255 and 0x07 becomes 7.
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.DBNum2 > 1 && TagDetail[0] == resDevice.DBnumber2 && TagDetail[1] >= resDevice.MinDBAdd2 && TagDetail[1] <= resDevice.MinDBAdd2 + resDevice.DBNum2 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.DB2[TagDetail[1] - resDevice.MinDBAdd2];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.DBNum3 > 1 && TagDetail[0] == resDevice.DBnumber3 && TagDetail[1] >= resDevice.MinDBAdd3 && TagDetail[1] <= resDevice.MinDBAdd3 + resDevice.DBNum3 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.DB3[TagDetail[1] - resDevice.MinDBAdd3];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.DBNum4 > 1 && TagDetail[0] == resDevice.DBnumber4 && TagDetail[1] >= resDevice.MinDBAdd4 && TagDetail[1] <= resDevice.MinDBAdd4 + resDevice.DBNum4 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.DB4[TagDetail[1] - resDevice.MinDBAdd4];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.DBNum5 > 1 && TagDetail[0] == resDevice.DBnumber5 && TagDetail[1] >= resDevice.MinDBAdd5 && TagDetail[1] <= resDevice.MinDBAdd5 + resDevice.DBNum5 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.DB5[TagDetail[1] - resDevice.MinDBAdd5];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    // Direct single-byte read from data block TagDetail[0] when no
                                    // DB window contains the byte.
                                    if (GetDevice(sendPack.DeviceID).S7Client.DBRead(TagDetail[0], TagDetail[1], 1, byteData) == 0)
                                    {
                                        sendPack.Value = byteData[0].ToString();
                                        // Like the Bool fallback, a successful direct read resets
                                        // the count to 0.
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                        return sendPack;
                                    }
                                }
                            }
                        }
                        else if (sendPack.TagAddress.Contains("MB"))
                        {
                            // MB[1] parses to marker byte 1, with no block number.
                            TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                            //Try to get DBxx block number, if it is not on any devices then do chunky way read
                            if (resDevice.MBNum1 > 1 && TagDetail[1] >= resDevice.MinMBAdd1 && TagDetail[1] <= resDevice.MinMBAdd1 + resDevice.MBNum1 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // With MinMBAdd1 at 0 and MBNum1 at 8, MB[7] is the last byte
                                    // served from MB1, and MB[8] moves on to the next window.
                                    byteData[0] = resDevice.MB1[TagDetail[1] - resDevice.MinMBAdd1];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.MBNum2 > 1 && TagDetail[1] >= resDevice.MinMBAdd2 && TagDetail[1] <= resDevice.MinMBAdd2 + resDevice.MBNum2 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.MB2[TagDetail[1] - resDevice.MinMBAdd2];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.MBNum3 > 1 && TagDetail[1] >= resDevice.MinMBAdd3 && TagDetail[1] <= resDevice.MinMBAdd3 + resDevice.MBNum3 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.MB3[TagDetail[1] - resDevice.MinMBAdd3];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.MBNum4 > 1 && TagDetail[1] >= resDevice.MinMBAdd4 && TagDetail[1] <= resDevice.MinMBAdd4 + resDevice.MBNum4 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.MB4[TagDetail[1] - resDevice.MinMBAdd4];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.MBNum5 > 1 && TagDetail[1] >= resDevice.MinMBAdd5 && TagDetail[1] <= resDevice.MinMBAdd5 + resDevice.MBNum5 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.MB5[TagDetail[1] - resDevice.MinMBAdd5];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    // Single marker byte read when no M window fits.
                                    if (GetDevice(sendPack.DeviceID).S7Client.MBRead(TagDetail[1], 1, byteData) == 0)
                                    {
                                        sendPack.Value = byteData[0].ToString();
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                        return sendPack;
                                    }
                                }
                            }
                        }
                        else if (sendPack.TagAddress.Contains("IB"))
                        {
                            // IB[5] parses to input byte 5.
                            TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                            //Try to get DBxx block number, if it is not on any devices then do chunky way read
                            if (resDevice.IBNum1 > 1 && TagDetail[1] >= resDevice.MinIBAdd1 && TagDetail[1] <= resDevice.MinIBAdd1 + resDevice.IBNum1 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // The input byte comes from IB1 at offset TagDetail[1] -
                                    // MinIBAdd1.
                                    byteData[0] = resDevice.IB1[TagDetail[1] - resDevice.MinIBAdd1];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.IBNum2 > 1 && TagDetail[1] >= resDevice.MinIBAdd2 && TagDetail[1] <= resDevice.MinIBAdd2 + resDevice.IBNum2 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.IB2[TagDetail[1] - resDevice.MinIBAdd2];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.IBNum3 > 1 && TagDetail[1] >= resDevice.MinIBAdd3 && TagDetail[1] <= resDevice.MinIBAdd3 + resDevice.IBNum3 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.IB3[TagDetail[1] - resDevice.MinIBAdd3];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.IBNum4 > 1 && TagDetail[1] >= resDevice.MinIBAdd4 && TagDetail[1] <= resDevice.MinIBAdd4 + resDevice.IBNum4 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.IB4[TagDetail[1] - resDevice.MinIBAdd4];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.IBNum5 > 1 && TagDetail[1] >= resDevice.MinIBAdd5 && TagDetail[1] <= resDevice.MinIBAdd5 + resDevice.IBNum5 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.IB5[TagDetail[1] - resDevice.MinIBAdd5];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    // Single input byte read with EBRead when no input window
                                    // fits.
                                    if (GetDevice(sendPack.DeviceID).S7Client.EBRead(TagDetail[1], 1, byteData) == 0)
                                    {
                                        sendPack.Value = byteData[0].ToString();
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                        return sendPack;
                                    }
                                }
                            }
                        }
                        else if (sendPack.TagAddress.Contains("QB"))
                        {
                            // QB[2] parses to output byte 2.
                            TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                            //Try to get DBxx block number, if it is not on any devices then do chunky way read
                            if (resDevice.QBNum1 > 1 && TagDetail[1] >= resDevice.MinQBAdd1 && TagDetail[1] <= resDevice.MinQBAdd1 + resDevice.QBNum1 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // The output byte comes from QB1 at offset TagDetail[1] -
                                    // MinQBAdd1.
                                    byteData[0] = resDevice.QB1[TagDetail[1] - resDevice.MinQBAdd1];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.QBNum2 > 1 && TagDetail[1] >= resDevice.MinQBAdd2 && TagDetail[1] <= resDevice.MinQBAdd2 + resDevice.QBNum2 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.QB2[TagDetail[1] - resDevice.MinQBAdd2];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.QBNum3 > 1 && TagDetail[1] >= resDevice.MinQBAdd3 && TagDetail[1] <= resDevice.MinQBAdd3 + resDevice.QBNum3 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.QB3[TagDetail[1] - resDevice.MinQBAdd3];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.QBNum4 > 1 && TagDetail[1] >= resDevice.MinQBAdd4 && TagDetail[1] <= resDevice.MinQBAdd4 + resDevice.QBNum4 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.QB4[TagDetail[1] - resDevice.MinQBAdd4];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.QBNum5 > 1 && TagDetail[1] >= resDevice.MinQBAdd5 && TagDetail[1] <= resDevice.MinQBAdd5 + resDevice.QBNum5 - 1)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.QB5[TagDetail[1] - resDevice.MinQBAdd5];
                                    sendPack.Value = byteData[0].ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    // Single output byte read with ABRead when no output window
                                    // fits.
                                    if (GetDevice(sendPack.DeviceID).S7Client.ABRead(TagDetail[1], 1, byteData) == 0)
                                    {
                                        sendPack.Value = byteData[0].ToString();
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                        return sendPack;
                                    }
                                }
                            }
                        }
                    }
                    else if ((sendPack.TagType == "Word") || (sendPack.TagType == "Short"))
                    {
                        // Word and Short take two bytes, so each window test ends at start + count
                        // - 2, which keeps both bytes inside the window. Example: start 10 and
                        // count 20 cover bytes 10 to 29, so the last Word start that fits is 28,
                        // using bytes 28 and 29, and a Word at 29 falls to a direct read.
                        int[] TagDetail = new int[2];
                        byte[] byteData = new byte[2];
                        if (sendPack.TagAddress.Contains("DB"))
                        {
                            // Same block and byte parsing as in the Byte branch. Text after a dot
                            // is ignored.
                            TagDetail[0] = Convert.ToInt16(sendPack.TagAddress.Split('[')[0].Substring(2));
                            TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                            //Try to get DBxx block number, if it is not on any devices then do chunky way read
                            if (resDevice.DBNum1 > 1 && TagDetail[0] == resDevice.DBnumber1 && TagDetail[1] >= resDevice.MinDBAdd1 && TagDetail[1] <= resDevice.MinDBAdd1 + resDevice.DBNum1 - 2)
                            {
                                // Served from the cache only while the device's count is below 10.
                                // Otherwise control drops to the failure exit at the end, as in
                                // the Bool branch.
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // byteData[0] takes the byte at the tag's offset and
                                    // byteData[1] the next one. This is the S7 big-endian order,
                                    // high byte first, that GetWordAt and GetIntAt expect.
                                    byteData[0] = resDevice.DB1[TagDetail[1] - resDevice.MinDBAdd1];
                                    byteData[1] = resDevice.DB1[TagDetail[1] - resDevice.MinDBAdd1 + 1];
                                    // GetWordAt gives an unsigned value from 0 to 65535 and
                                    // GetIntAt a signed one. Bytes 0xFF 0xFE give 65534 as a Word
                                    // and -2 as a Short, and bytes 0x01 0x02 give 258 for both.
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.DBNum2 > 1 && TagDetail[0] == resDevice.DBnumber2 && TagDetail[1] >= resDevice.MinDBAdd2 && TagDetail[1] <= resDevice.MinDBAdd2 + resDevice.DBNum2 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // Same two-byte copy from the second cache buffer, offset from
                                    // MinDBAdd2.
                                    byteData[0] = resDevice.DB2[TagDetail[1] - resDevice.MinDBAdd2];
                                    byteData[1] = resDevice.DB2[TagDetail[1] - resDevice.MinDBAdd2 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.DBNum3 > 1 && TagDetail[0] == resDevice.DBnumber3 && TagDetail[1] >= resDevice.MinDBAdd3 && TagDetail[1] <= resDevice.MinDBAdd3 + resDevice.DBNum3 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.DB3[TagDetail[1] - resDevice.MinDBAdd3];
                                    byteData[1] = resDevice.DB3[TagDetail[1] - resDevice.MinDBAdd3 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.DBNum4 > 1 && TagDetail[0] == resDevice.DBnumber4 && TagDetail[1] >= resDevice.MinDBAdd4 && TagDetail[1] <= resDevice.MinDBAdd4 + resDevice.DBNum4 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.DB4[TagDetail[1] - resDevice.MinDBAdd4];
                                    byteData[1] = resDevice.DB4[TagDetail[1] - resDevice.MinDBAdd4 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.DBNum5 > 1 && TagDetail[0] == resDevice.DBnumber5 && TagDetail[1] >= resDevice.MinDBAdd5 && TagDetail[1] <= resDevice.MinDBAdd5 + resDevice.DBNum5 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.DB5[TagDetail[1] - resDevice.MinDBAdd5];
                                    byteData[1] = resDevice.DB5[TagDetail[1] - resDevice.MinDBAdd5 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    // Direct two-byte read from the data block when no window
                                    // holds the whole value. A Word that starts inside a window
                                    // but ends past it also lands here.
                                    if (GetDevice(sendPack.DeviceID).S7Client.DBRead(TagDetail[0], TagDetail[1], 2, byteData) == 0)
                                    {
                                        // The decoding matches the cached path, so both routes
                                        // give the same text for the same two bytes.
                                        if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                        else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                        return sendPack;
                                    }
                                }
                            }
                        }
                        else if (sendPack.TagAddress.Contains("MB"))
                        {
                            // Marker words use only the bracketed byte. MB[10] read as a Word
                            // covers marker bytes 10 and 11.
                            TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                            //Try to get DBxx block number, if it is not on any devices then do chunky way read
                            if (resDevice.MBNum1 > 1 && TagDetail[1] >= resDevice.MinMBAdd1 && TagDetail[1] <= resDevice.MinMBAdd1 + resDevice.MBNum1 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // With MinMBAdd1 at 10, MB[10] as a Word takes MB1[0] and
                                    // MB1[1].
                                    byteData[0] = resDevice.MB1[TagDetail[1] - resDevice.MinMBAdd1];
                                    byteData[1] = resDevice.MB1[TagDetail[1] - resDevice.MinMBAdd1 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.MBNum2 > 1 && TagDetail[1] >= resDevice.MinMBAdd2 && TagDetail[1] <= resDevice.MinMBAdd2 + resDevice.MBNum2 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.MB2[TagDetail[1] - resDevice.MinMBAdd2];
                                    byteData[1] = resDevice.MB2[TagDetail[1] - resDevice.MinMBAdd2 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.MBNum3 > 1 && TagDetail[1] >= resDevice.MinMBAdd3 && TagDetail[1] <= resDevice.MinMBAdd3 + resDevice.MBNum3 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.MB3[TagDetail[1] - resDevice.MinMBAdd3];
                                    byteData[1] = resDevice.MB3[TagDetail[1] - resDevice.MinMBAdd3 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.MBNum4 > 1 && TagDetail[1] >= resDevice.MinMBAdd4 && TagDetail[1] <= resDevice.MinMBAdd4 + resDevice.MBNum4 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.MB4[TagDetail[1] - resDevice.MinMBAdd4];
                                    byteData[1] = resDevice.MB4[TagDetail[1] - resDevice.MinMBAdd4 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.MBNum5 > 1 && TagDetail[1] >= resDevice.MinMBAdd5 && TagDetail[1] <= resDevice.MinMBAdd5 + resDevice.MBNum5 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.MB5[TagDetail[1] - resDevice.MinMBAdd5];
                                    byteData[1] = resDevice.MB5[TagDetail[1] - resDevice.MinMBAdd5 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    // MBRead with length 2 fills both bytes when no marker window
                                    // holds the pair.
                                    if (GetDevice(sendPack.DeviceID).S7Client.MBRead(TagDetail[1], 2, byteData) == 0)
                                    {
                                        if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                        else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                        return sendPack;
                                    }
                                }
                            }
                        }
                        else if (sendPack.TagAddress.Contains("IB"))
                        {
                            // Input words use only the bracketed byte. IB[4] covers input bytes 4
                            // and 5.
                            TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                            //Try to get DBxx block number, if it is not on any devices then do chunky way read
                            if (resDevice.IBNum1 > 1 && TagDetail[1] >= resDevice.MinIBAdd1 && TagDetail[1] <= resDevice.MinIBAdd1 + resDevice.IBNum1 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // Both bytes come from IB1 at consecutive offsets.
                                    byteData[0] = resDevice.IB1[TagDetail[1] - resDevice.MinIBAdd1];
                                    byteData[1] = resDevice.IB1[TagDetail[1] - resDevice.MinIBAdd1 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.IBNum2 > 1 && TagDetail[1] >= resDevice.MinIBAdd2 && TagDetail[1] <= resDevice.MinIBAdd2 + resDevice.IBNum2 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.IB2[TagDetail[1] - resDevice.MinIBAdd2];
                                    byteData[1] = resDevice.IB2[TagDetail[1] - resDevice.MinIBAdd2 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.IBNum3 > 1 && TagDetail[1] >= resDevice.MinIBAdd3 && TagDetail[1] <= resDevice.MinIBAdd3 + resDevice.IBNum3 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.IB3[TagDetail[1] - resDevice.MinIBAdd3];
                                    byteData[1] = resDevice.IB3[TagDetail[1] - resDevice.MinIBAdd3 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.IBNum4 > 1 && TagDetail[1] >= resDevice.MinIBAdd4 && TagDetail[1] <= resDevice.MinIBAdd4 + resDevice.IBNum4 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.IB4[TagDetail[1] - resDevice.MinIBAdd4];
                                    byteData[1] = resDevice.IB4[TagDetail[1] - resDevice.MinIBAdd4 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.IBNum5 > 1 && TagDetail[1] >= resDevice.MinIBAdd5 && TagDetail[1] <= resDevice.MinIBAdd5 + resDevice.IBNum5 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.IB5[TagDetail[1] - resDevice.MinIBAdd5];
                                    byteData[1] = resDevice.IB5[TagDetail[1] - resDevice.MinIBAdd5 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    // EBRead with length 2 for an input word outside every input
                                    // window.
                                    if (GetDevice(sendPack.DeviceID).S7Client.EBRead(TagDetail[1], 2, byteData) == 0)
                                    {
                                        if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                        else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                        return sendPack;
                                    }
                                }
                            }
                        }
                        else if (sendPack.TagAddress.Contains("QB"))
                        {
                            // Output words use only the bracketed byte. QB[6] covers output bytes
                            // 6 and 7.
                            TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                            //Try to get DBxx block number, if it is not on any devices then do chunky way read
                            if (resDevice.QBNum1 > 1 && TagDetail[1] >= resDevice.MinQBAdd1 && TagDetail[1] <= resDevice.MinQBAdd1 + resDevice.QBNum1 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // Both bytes come from QB1 at consecutive offsets.
                                    byteData[0] = resDevice.QB1[TagDetail[1] - resDevice.MinQBAdd1];
                                    byteData[1] = resDevice.QB1[TagDetail[1] - resDevice.MinQBAdd1 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.QBNum2 > 1 && TagDetail[1] >= resDevice.MinQBAdd2 && TagDetail[1] <= resDevice.MinQBAdd2 + resDevice.QBNum2 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.QB2[TagDetail[1] - resDevice.MinQBAdd2];
                                    byteData[1] = resDevice.QB2[TagDetail[1] - resDevice.MinQBAdd2 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.QBNum3 > 1 && TagDetail[1] >= resDevice.MinQBAdd3 && TagDetail[1] <= resDevice.MinQBAdd3 + resDevice.QBNum3 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.QB3[TagDetail[1] - resDevice.MinQBAdd3];
                                    byteData[1] = resDevice.QB3[TagDetail[1] - resDevice.MinQBAdd3 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.QBNum4 > 1 && TagDetail[1] >= resDevice.MinQBAdd4 && TagDetail[1] <= resDevice.MinQBAdd4 + resDevice.QBNum4 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.QB4[TagDetail[1] - resDevice.MinQBAdd4];
                                    byteData[1] = resDevice.QB4[TagDetail[1] - resDevice.MinQBAdd4 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.QBNum5 > 1 && TagDetail[1] >= resDevice.MinQBAdd5 && TagDetail[1] <= resDevice.MinQBAdd5 + resDevice.QBNum5 - 2)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.QB5[TagDetail[1] - resDevice.MinQBAdd5];
                                    byteData[1] = resDevice.QB5[TagDetail[1] - resDevice.MinQBAdd5 + 1];
                                    if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    // ABRead with length 2 for an output word outside every output
                                    // window.
                                    if (GetDevice(sendPack.DeviceID).S7Client.ABRead(TagDetail[1], 2, byteData) == 0)
                                    {
                                        if (sendPack.TagType == "Word") sendPack.Value = S7.GetWordAt(byteData, 0).ToString();
                                        else if (sendPack.TagType == "Short") sendPack.Value = S7.GetIntAt(byteData, 0).ToString();
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                        return sendPack;
                                    }
                                }
                            }
                        }
                    }
                    else if ((sendPack.TagType == "DWord") || (sendPack.TagType == "Long") || (sendPack.TagType == "Float"))
                    {
                        // DWord, Long and Float take four bytes. A window is considered only when
                        // it holds more than 3 bytes, and the last start that fits is start +
                        // count - 4. Example: start 0 and count 8 allow starts 0 to 4; a value at
                        // byte 5 would need bytes 5 to 8 and is read directly.
                        int[] TagDetail = new int[2];
                        byte[] byteData = new byte[4];
                        if (sendPack.TagAddress.Contains("DB"))
                        {
                            // Same parsing as in the two-byte branch. DB2[12] gives block 2, bytes
                            // 12 to 15.
                            TagDetail[0] = Convert.ToInt16(sendPack.TagAddress.Split('[')[0].Substring(2));
                            TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                            //Try to get DBxx block number, if it is not on any devices then do chunky way read
                            if (resDevice.DBNum1 > 3 && TagDetail[0] == resDevice.DBnumber1 && TagDetail[1] >= resDevice.MinDBAdd1 && TagDetail[1] <= resDevice.MinDBAdd1 + resDevice.DBNum1 - 4)
                            {
                                // Served from the cache only while the device's count is below 10,
                                // as in the shorter types.
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // The four bytes are copied in PLC order, most significant
                                    // first, into byteData[0] to byteData[3].
                                    byteData[0] = resDevice.DB1[TagDetail[1] - resDevice.MinDBAdd1];
                                    byteData[1] = resDevice.DB1[TagDetail[1] - resDevice.MinDBAdd1 + 1];
                                    byteData[2] = resDevice.DB1[TagDetail[1] - resDevice.MinDBAdd1 + 2];
                                    byteData[3] = resDevice.DB1[TagDetail[1] - resDevice.MinDBAdd1 + 3];
                                    // GetDWordAt gives an unsigned 32-bit value, GetDIntAt a
                                    // signed one and GetRealAt an IEEE 754 single. Bytes 0x3F 0x80
                                    // 0x00 0x00 give 1 as a Float and 1065353216 as a DWord. The
                                    // Float text follows the current culture's number format.
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.DBNum2 > 3 && TagDetail[0] == resDevice.DBnumber2 && TagDetail[1] >= resDevice.MinDBAdd2 && TagDetail[1] <= resDevice.MinDBAdd2 + resDevice.DBNum2 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // Same four-byte copy from the second cache buffer, offset
                                    // from MinDBAdd2.
                                    byteData[0] = resDevice.DB2[TagDetail[1] - resDevice.MinDBAdd2];
                                    byteData[1] = resDevice.DB2[TagDetail[1] - resDevice.MinDBAdd2 + 1];
                                    byteData[2] = resDevice.DB2[TagDetail[1] - resDevice.MinDBAdd2 + 2];
                                    byteData[3] = resDevice.DB2[TagDetail[1] - resDevice.MinDBAdd2 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.DBNum3 > 3 && TagDetail[0] == resDevice.DBnumber3 && TagDetail[1] >= resDevice.MinDBAdd3 && TagDetail[1] <= resDevice.MinDBAdd3 + resDevice.DBNum3 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.DB3[TagDetail[1] - resDevice.MinDBAdd3];
                                    byteData[1] = resDevice.DB3[TagDetail[1] - resDevice.MinDBAdd3 + 1];
                                    byteData[2] = resDevice.DB3[TagDetail[1] - resDevice.MinDBAdd3 + 2];
                                    byteData[3] = resDevice.DB3[TagDetail[1] - resDevice.MinDBAdd3 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.DBNum4 > 3 && TagDetail[0] == resDevice.DBnumber4 && TagDetail[1] >= resDevice.MinDBAdd4 && TagDetail[1] <= resDevice.MinDBAdd4 + resDevice.DBNum4 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.DB4[TagDetail[1] - resDevice.MinDBAdd4];
                                    byteData[1] = resDevice.DB4[TagDetail[1] - resDevice.MinDBAdd4 + 1];
                                    byteData[2] = resDevice.DB4[TagDetail[1] - resDevice.MinDBAdd4 + 2];
                                    byteData[3] = resDevice.DB4[TagDetail[1] - resDevice.MinDBAdd4 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.DBNum5 > 3 && TagDetail[0] == resDevice.DBnumber5 && TagDetail[1] >= resDevice.MinDBAdd5 && TagDetail[1] <= resDevice.MinDBAdd5 + resDevice.DBNum5 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.DB5[TagDetail[1] - resDevice.MinDBAdd5];
                                    byteData[1] = resDevice.DB5[TagDetail[1] - resDevice.MinDBAdd5 + 1];
                                    byteData[2] = resDevice.DB5[TagDetail[1] - resDevice.MinDBAdd5 + 2];
                                    byteData[3] = resDevice.DB5[TagDetail[1] - resDevice.MinDBAdd5 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    // Direct four-byte read from the block when no DB window holds
                                    // all four bytes, including a value that straddles a window's
                                    // end.
                                    if (GetDevice(sendPack.DeviceID).S7Client.DBRead(TagDetail[0], TagDetail[1], 4, byteData) == 0)
                                    {
                                        // Decoded exactly as in the cached path.
                                        if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                        else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                        else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                        return sendPack;
                                    }
                                }
                            }
                        }
                        else if (sendPack.TagAddress.Contains("MB"))
                        {
                            // Marker doublewords use only the bracketed byte. MB[20] covers marker
                            // bytes 20 to 23.
                            TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                            //Try to get DBxx block number, if it is not on any devices then do chunky way read
                            if (resDevice.MBNum1 > 3 && TagDetail[1] >= resDevice.MinMBAdd1 && TagDetail[1] <= resDevice.MinMBAdd1 + resDevice.MBNum1 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // With MinMBAdd1 at 16, MB[20] starts at MB1[4] and uses
                                    // MB1[4] to MB1[7].
                                    byteData[0] = resDevice.MB1[TagDetail[1] - resDevice.MinMBAdd1];
                                    byteData[1] = resDevice.MB1[TagDetail[1] - resDevice.MinMBAdd1 + 1];
                                    byteData[2] = resDevice.MB1[TagDetail[1] - resDevice.MinMBAdd1 + 2];
                                    byteData[3] = resDevice.MB1[TagDetail[1] - resDevice.MinMBAdd1 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.MBNum2 > 3 && TagDetail[1] >= resDevice.MinMBAdd2 && TagDetail[1] <= resDevice.MinMBAdd2 + resDevice.MBNum2 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.MB2[TagDetail[1] - resDevice.MinMBAdd2];
                                    byteData[1] = resDevice.MB2[TagDetail[1] - resDevice.MinMBAdd2 + 1];
                                    byteData[2] = resDevice.MB2[TagDetail[1] - resDevice.MinMBAdd2 + 2];
                                    byteData[3] = resDevice.MB2[TagDetail[1] - resDevice.MinMBAdd2 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.MBNum3 > 3 && TagDetail[1] >= resDevice.MinMBAdd3 && TagDetail[1] <= resDevice.MinMBAdd3 + resDevice.MBNum3 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.MB3[TagDetail[1] - resDevice.MinMBAdd3];
                                    byteData[1] = resDevice.MB3[TagDetail[1] - resDevice.MinMBAdd3 + 1];
                                    byteData[2] = resDevice.MB3[TagDetail[1] - resDevice.MinMBAdd3 + 2];
                                    byteData[3] = resDevice.MB3[TagDetail[1] - resDevice.MinMBAdd3 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.MBNum4 > 3 && TagDetail[1] >= resDevice.MinMBAdd4 && TagDetail[1] <= resDevice.MinMBAdd4 + resDevice.MBNum4 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.MB4[TagDetail[1] - resDevice.MinMBAdd4];
                                    byteData[1] = resDevice.MB4[TagDetail[1] - resDevice.MinMBAdd4 + 1];
                                    byteData[2] = resDevice.MB4[TagDetail[1] - resDevice.MinMBAdd4 + 2];
                                    byteData[3] = resDevice.MB4[TagDetail[1] - resDevice.MinMBAdd4 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.MBNum5 > 3 && TagDetail[1] >= resDevice.MinMBAdd5 && TagDetail[1] <= resDevice.MinMBAdd5 + resDevice.MBNum5 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.MB5[TagDetail[1] - resDevice.MinMBAdd5];
                                    byteData[1] = resDevice.MB5[TagDetail[1] - resDevice.MinMBAdd5 + 1];
                                    byteData[2] = resDevice.MB5[TagDetail[1] - resDevice.MinMBAdd5 + 2];
                                    byteData[3] = resDevice.MB5[TagDetail[1] - resDevice.MinMBAdd5 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    // MBRead with length 4 when no marker window holds all four
                                    // bytes.
                                    if (GetDevice(sendPack.DeviceID).S7Client.MBRead(TagDetail[1], 4, byteData) == 0)
                                    {
                                        if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                        else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                        else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                        return sendPack;
                                    }
                                }
                            }
                        }
                        else if (sendPack.TagAddress.Contains("IB"))
                        {
                            // Input doublewords use only the bracketed byte. IB[8] covers input
                            // bytes 8 to 11.
                            TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                            //Try to get DBxx block number, if it is not on any devices then do chunky way read
                            if (resDevice.IBNum1 > 3 && TagDetail[1] >= resDevice.MinIBAdd1 && TagDetail[1] <= resDevice.MinIBAdd1 + resDevice.IBNum1 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // All four bytes come from IB1 at consecutive offsets.
                                    byteData[0] = resDevice.IB1[TagDetail[1] - resDevice.MinIBAdd1];
                                    byteData[1] = resDevice.IB1[TagDetail[1] - resDevice.MinIBAdd1 + 1];
                                    byteData[2] = resDevice.IB1[TagDetail[1] - resDevice.MinIBAdd1 + 2];
                                    byteData[3] = resDevice.IB1[TagDetail[1] - resDevice.MinIBAdd1 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.IBNum2 > 3 && TagDetail[1] >= resDevice.MinIBAdd2 && TagDetail[1] <= resDevice.MinIBAdd2 + resDevice.IBNum2 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.IB2[TagDetail[1] - resDevice.MinIBAdd2];
                                    byteData[1] = resDevice.IB2[TagDetail[1] - resDevice.MinIBAdd2 + 1];
                                    byteData[2] = resDevice.IB2[TagDetail[1] - resDevice.MinIBAdd2 + 2];
                                    byteData[3] = resDevice.IB2[TagDetail[1] - resDevice.MinIBAdd2 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.IBNum3 > 3 && TagDetail[1] >= resDevice.MinIBAdd3 && TagDetail[1] <= resDevice.MinIBAdd3 + resDevice.IBNum3 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.IB3[TagDetail[1] - resDevice.MinIBAdd3];
                                    byteData[1] = resDevice.IB3[TagDetail[1] - resDevice.MinIBAdd3 + 1];
                                    byteData[2] = resDevice.IB3[TagDetail[1] - resDevice.MinIBAdd3 + 2];
                                    byteData[3] = resDevice.IB3[TagDetail[1] - resDevice.MinIBAdd3 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.IBNum4 > 3 && TagDetail[1] >= resDevice.MinIBAdd4 && TagDetail[1] <= resDevice.MinIBAdd4 + resDevice.IBNum4 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.IB4[TagDetail[1] - resDevice.MinIBAdd4];
                                    byteData[1] = resDevice.IB4[TagDetail[1] - resDevice.MinIBAdd4 + 1];
                                    byteData[2] = resDevice.IB4[TagDetail[1] - resDevice.MinIBAdd4 + 2];
                                    byteData[3] = resDevice.IB4[TagDetail[1] - resDevice.MinIBAdd4 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.IBNum5 > 3 && TagDetail[1] >= resDevice.MinIBAdd5 && TagDetail[1] <= resDevice.MinIBAdd5 + resDevice.IBNum5 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.IB5[TagDetail[1] - resDevice.MinIBAdd5];
                                    byteData[1] = resDevice.IB5[TagDetail[1] - resDevice.MinIBAdd5 + 1];
                                    byteData[2] = resDevice.IB5[TagDetail[1] - resDevice.MinIBAdd5 + 2];
                                    byteData[3] = resDevice.IB5[TagDetail[1] - resDevice.MinIBAdd5 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    // EBRead with length 4 for an input value outside every input
                                    // window.
                                    if (GetDevice(sendPack.DeviceID).S7Client.EBRead(TagDetail[1], 4, byteData) == 0)
                                    {
                                        if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                        else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                        else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                        return sendPack;
                                    }
                                }
                            }
                        }
                        else if (sendPack.TagAddress.Contains("QB"))
                        {
                            // Output doublewords use only the bracketed byte. QB[0] covers output
                            // bytes 0 to 3.
                            TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                            //Try to get DBxx block number, if it is not on any devices then do chunky way read
                            if (resDevice.QBNum1 > 3 && TagDetail[1] >= resDevice.MinQBAdd1 && TagDetail[1] <= resDevice.MinQBAdd1 + resDevice.QBNum1 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    // All four bytes come from QB1 at consecutive offsets.
                                    byteData[0] = resDevice.QB1[TagDetail[1] - resDevice.MinQBAdd1];
                                    byteData[1] = resDevice.QB1[TagDetail[1] - resDevice.MinQBAdd1 + 1];
                                    byteData[2] = resDevice.QB1[TagDetail[1] - resDevice.MinQBAdd1 + 2];
                                    byteData[3] = resDevice.QB1[TagDetail[1] - resDevice.MinQBAdd1 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.QBNum2 > 3 && TagDetail[1] >= resDevice.MinQBAdd2 && TagDetail[1] <= resDevice.MinQBAdd2 + resDevice.QBNum2 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.QB2[TagDetail[1] - resDevice.MinQBAdd2];
                                    byteData[1] = resDevice.QB2[TagDetail[1] - resDevice.MinQBAdd2 + 1];
                                    byteData[2] = resDevice.QB2[TagDetail[1] - resDevice.MinQBAdd2 + 2];
                                    byteData[3] = resDevice.QB2[TagDetail[1] - resDevice.MinQBAdd2 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.QBNum3 > 3 && TagDetail[1] >= resDevice.MinQBAdd3 && TagDetail[1] <= resDevice.MinQBAdd3 + resDevice.QBNum3 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.QB3[TagDetail[1] - resDevice.MinQBAdd3];
                                    byteData[1] = resDevice.QB3[TagDetail[1] - resDevice.MinQBAdd3 + 1];
                                    byteData[2] = resDevice.QB3[TagDetail[1] - resDevice.MinQBAdd3 + 2];
                                    byteData[3] = resDevice.QB3[TagDetail[1] - resDevice.MinQBAdd3 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.QBNum4 > 3 && TagDetail[1] >= resDevice.MinQBAdd4 && TagDetail[1] <= resDevice.MinQBAdd4 + resDevice.QBNum4 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.QB4[TagDetail[1] - resDevice.MinQBAdd4];
                                    byteData[1] = resDevice.QB4[TagDetail[1] - resDevice.MinQBAdd4 + 1];
                                    byteData[2] = resDevice.QB4[TagDetail[1] - resDevice.MinQBAdd4 + 2];
                                    byteData[3] = resDevice.QB4[TagDetail[1] - resDevice.MinQBAdd4 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else if (resDevice.QBNum5 > 3 && TagDetail[1] >= resDevice.MinQBAdd5 && TagDetail[1] <= resDevice.MinQBAdd5 + resDevice.QBNum5 - 4)
                            {
                                if (GetDevice(sendPack.DeviceID).BadCount < 10)
                                {
                                    byteData[0] = resDevice.QB5[TagDetail[1] - resDevice.MinQBAdd5];
                                    byteData[1] = resDevice.QB5[TagDetail[1] - resDevice.MinQBAdd5 + 1];
                                    byteData[2] = resDevice.QB5[TagDetail[1] - resDevice.MinQBAdd5 + 2];
                                    byteData[3] = resDevice.QB5[TagDetail[1] - resDevice.MinQBAdd5 + 3];
                                    if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                    else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                    this._IsReading = false;
                                    return sendPack;
                                }
                            }
                            else
                            {
                                if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                {
                                    // ABRead with length 4 for an output value outside every
                                    // output window.
                                    if (GetDevice(sendPack.DeviceID).S7Client.ABRead(TagDetail[1], 4, byteData) == 0)
                                    {
                                        if (sendPack.TagType == "DWord") sendPack.Value = S7.GetDWordAt(byteData, 0).ToString();
                                        else if (sendPack.TagType == "Long") sendPack.Value = S7.GetDIntAt(byteData, 0).ToString();
                                        else if (sendPack.TagType == "Float") sendPack.Value = S7.GetRealAt(byteData, 0).ToString();
                                        GetDevice(sendPack.DeviceID).BadCount = 0;
                                        this._IsReading = false;
                                        return sendPack;
                                    }
                                }
                            }
                        }
                    }
                    // The common failure exit. It is reached for any other TagType string, since
                    // matching is exact and case-sensitive. It is also reached for an address with
                    // none of the four prefixes, and when a direct read fails or finds the client
                    // disconnected. One failure is added to dev, the Device looked up at the
                    // start.
                    dev.BadCount++;
                    this._IsReading = false;
                    return null;
                }
                catch (Exception)
                {
                    // Any exception in the stages above ends here, such as a malformed address, a
                    // number too large for Int16, a non-numeric refresh count or a missing block.
                    // The device is looked up again to count the failure, and that lookup may
                    // itself create and connect a new Device if none is listed for the ID.
                    if (GetDevice(sendPack.DeviceID) != null)
                    {
                        GetDevice(sendPack.DeviceID).BadCount++;
                    }
                    this._IsReading = false;
                    return null;
                }
            }
            else
            {
                // The busy path also clears the flag, so a Read that finds it set returns null and
                // lets the next call through.
                this._IsReading = false;
                return null;
            }
        }

        /// <summary>
        /// Writes sendPack.Value to the PLC at sendPack.TagAddress, encoded by sendPack.TagType,
        /// and returns a status: Good, Bad, Wrong Value to Write, This is read only variable type,
        /// Device Disconnected, or Wrong data type or not in data range. It neither updates the
        /// caches in Devices nor changes BadCount. A cached Read can therefore keep returning the
        /// old value until that device's next refresh.
        /// </summary>
        public string Write(ATDriver_Server.SendPack sendPack)
        {
            try
            {
                // GetDevice may open a new connection for an ID it has not seen. It returns null
                // for a device at 10 failures, which this method reports as Device Disconnected.
                Device dev = GetDevice(sendPack.DeviceID);
                if (dev != null)
                {
                    S7Client S7client = dev.S7Client;
                    if (S7client != null)
                    {
                        // A device without a client, or one that is not connected, also ends as
                        // Device Disconnected through the shared return after these nested checks.
                        if (S7client.Connected())
                        {
                            // Bool writes are read-modify-write. The whole byte holding the bit is
                            // read, one bit is changed, and the byte is written back, so the other
                            // seven bits keep the values they had at the read. A change the PLC
                            // makes to those bits between the read and the write is overwritten.
                            if (sendPack.TagType == "Bool")
                            {
                                // Parsing matches Read: DB2[0].6 gives block 2, byte 0, bit 6,
                                // while MB, IB and QB addresses give only byte and bit.
                                int[] TagDetail = new int[3];
                                byte[] byteData = new byte[1];
                                try
                                {
                                    if (sendPack.TagAddress.Contains("DB"))
                                    {
                                        TagDetail[0] = Convert.ToInt16(sendPack.TagAddress.Split('[')[0].Substring(2));
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        TagDetail[2] = Convert.ToInt16(sendPack.TagAddress.Split('.')[1]);
                                        // If reading the current byte fails, Bad is returned
                                        // before anything is written.
                                        if (GetDevice(sendPack.DeviceID).S7Client.DBRead(TagDetail[0], TagDetail[1], 1, byteData) != 0) //read object data
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("MB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        TagDetail[2] = Convert.ToInt16(sendPack.TagAddress.Split('.')[1]);
                                        if (GetDevice(sendPack.DeviceID).S7Client.MBRead(TagDetail[1], 1, byteData) != 0) //read object data
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("IB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        TagDetail[2] = Convert.ToInt16(sendPack.TagAddress.Split('.')[1]);
                                        // For input addresses the byte is read with EBRead and
                                        // later written back with EBWrite.
                                        if (GetDevice(sendPack.DeviceID).S7Client.EBRead(TagDetail[1], 1, byteData) != 0) //read object data
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("QB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        TagDetail[2] = Convert.ToInt16(sendPack.TagAddress.Split('.')[1]);
                                        // For output addresses the byte is read with ABRead and
                                        // written back with ABWrite.
                                        if (GetDevice(sendPack.DeviceID).S7Client.ABRead(TagDetail[1], 1, byteData) != 0) //read object data
                                            return "Bad";
                                    }
                                    else
                                        return "Bad";
                                    // Only the exact strings false, 0, true and 1 are accepted.
                                    // Any other text, such as True or yes, returns Wrong Value to
                                    // Write after the byte was read but before any write.
                                    if (sendPack.Value == "false" || sendPack.Value == "0")
                                    {
                                        // SetBitAt changes only bit TagDetail[2] of byteData[0].
                                        // Clearing bit 6 of 0x40 gives 0x00.
                                        S7.SetBitAt(ref byteData, 0, TagDetail[2], false);
                                    }
                                    else if (sendPack.Value == "true" || sendPack.Value == "1")
                                    {
                                        // Setting bit 6 of 0x00 gives 0x40. The other bits read
                                        // from the PLC stay as they were.
                                        S7.SetBitAt(ref byteData, 0, TagDetail[2], true);
                                    }
                                    else
                                    {
                                        return "Wrong Value to Write";
                                    }
                                    // The byte goes back to the same area and offset it came from,
                                    // chosen by the same prefix order as the read.
                                    if (sendPack.TagAddress.Contains("DB"))
                                    {
                                        // The connection is checked again just before the write.
                                        if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                            if (GetDevice(sendPack.DeviceID).S7Client.DBWrite(TagDetail[0], TagDetail[1], 1, byteData) != 0)
                                                return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("MB"))
                                    {
                                        if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                            if (GetDevice(sendPack.DeviceID).S7Client.MBWrite(TagDetail[1], 1, byteData) != 0)
                                                return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("IB"))
                                    {
                                        if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                            if (GetDevice(sendPack.DeviceID).S7Client.EBWrite(TagDetail[1], 1, byteData) != 0)
                                                return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("QB"))
                                    {
                                        if (GetDevice(sendPack.DeviceID).S7Client.Connected())
                                            if (GetDevice(sendPack.DeviceID).S7Client.ABWrite(TagDetail[1], 1, byteData) != 0)
                                                return "Bad";
                                    }
                                }
                                catch
                                {
                                    // Any exception while parsing, reading or writing the bit
                                    // returns Bad.
                                    return "Bad";
                                }
                                return "Good";
                            }
                            else if (sendPack.TagType == "Byte")
                            {
                                // The value is converted before the address is parsed. Text that
                                // is not a whole number from 0 to 255 throws, and Bad is returned
                                // without contacting the PLC.
                                int[] TagDetail = new int[2];
                                byte[] byteData = new byte[1];
                                try
                                {
                                    byteData[0] = Convert.ToByte(sendPack.Value);
                                    if (sendPack.TagAddress.Contains("DB"))
                                    {
                                        TagDetail[0] = Convert.ToInt16(sendPack.TagAddress.Split('[')[0].Substring(2));
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        // One byte is written straight over the PLC byte. No read
                                        // is needed, since all eight bits come from the value.
                                        if (GetDevice(sendPack.DeviceID).S7Client.DBWrite(TagDetail[0], TagDetail[1], 1, byteData) != 0)
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("MB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        if (GetDevice(sendPack.DeviceID).S7Client.MBWrite(TagDetail[1], 1, byteData) != 0)
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("IB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        if (GetDevice(sendPack.DeviceID).S7Client.EBWrite(TagDetail[1], 1, byteData) != 0)
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("QB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        if (GetDevice(sendPack.DeviceID).S7Client.ABWrite(TagDetail[1], 1, byteData) != 0)
                                            return "Bad";
                                    }
                                    else
                                        return "Bad";
                                }
                                catch
                                {
                                    return "Bad";
                                }
                                return "Good";
                            }
                            else if ((sendPack.TagType == "Word") || (sendPack.TagType == "Short"))
                            {
                                // The value is packed high byte first into two bytes. Word accepts
                                // 0 to 65535 and Short -32768 to 32767, and text that is out of
                                // range or not a number returns Bad. Example: 258 as a Word
                                // becomes 0x01 0x02, and -2 as a Short becomes 0xFF 0xFE.
                                int[] TagDetail = new int[2];
                                byte[] byteData = new byte[2];
                                try
                                {
                                    if (sendPack.TagType == "Word") S7.SetWordAt(byteData, 0, Convert.ToUInt16(sendPack.Value));
                                    else if (sendPack.TagType == "Short") S7.SetIntAt(byteData, 0, Convert.ToInt16(sendPack.Value));
                                    if (sendPack.TagAddress.Contains("DB"))
                                    {
                                        TagDetail[0] = Convert.ToInt16(sendPack.TagAddress.Split('[')[0].Substring(2));
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        // Two bytes are written from the parsed offset, so DB2[4]
                                        // covers bytes 4 and 5 of block 2.
                                        if (GetDevice(sendPack.DeviceID).S7Client.DBWrite(TagDetail[0], TagDetail[1], 2, byteData) != 0)
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("MB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        // MB[10] as a Word overwrites marker bytes 10 and 11.
                                        if (GetDevice(sendPack.DeviceID).S7Client.MBWrite(TagDetail[1], 2, byteData) != 0)
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("IB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        if (GetDevice(sendPack.DeviceID).S7Client.EBWrite(TagDetail[1], 2, byteData) != 0)
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("QB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        if (GetDevice(sendPack.DeviceID).S7Client.ABWrite(TagDetail[1], 2, byteData) != 0)
                                            return "Bad";
                                    }
                                    else
                                        return "Bad";
                                }
                                catch
                                {
                                    return "Bad";
                                }
                                return "Good";
                            }
                            else if (sendPack.TagType == "DWord")
                            {
                                // DWord accepts 0 to 4294967295 and is packed high byte first into
                                // four bytes. Text outside that range, or a negative number,
                                // returns Bad.
                                int[] TagDetail = new int[2];
                                byte[] byteData = new byte[4];
                                try
                                {
                                    S7.SetDWordAt(byteData, 0, Convert.ToUInt32(sendPack.Value));
                                    if (sendPack.TagAddress.Contains("DB"))
                                    {
                                        TagDetail[0] = Convert.ToInt16(sendPack.TagAddress.Split('[')[0].Substring(2));
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        // Four bytes are written from the parsed offset, so
                                        // DB2[12] covers bytes 12 to 15.
                                        if (GetDevice(sendPack.DeviceID).S7Client.DBWrite(TagDetail[0], TagDetail[1], 4, byteData) != 0)
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("MB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        if (GetDevice(sendPack.DeviceID).S7Client.MBWrite(TagDetail[1], 4, byteData) != 0)
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("IB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        if (GetDevice(sendPack.DeviceID).S7Client.EBWrite(TagDetail[1], 4, byteData) != 0)
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("QB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        if (GetDevice(sendPack.DeviceID).S7Client.ABWrite(TagDetail[1], 4, byteData) != 0)
                                            return "Bad";
                                    }
                                    else
                                        return "Bad";
                                }
                                catch
                                {
                                    return "Bad";
                                }
                                return "Good";
                            }
                            else if (sendPack.TagType == "Long")
                            {
                                // Long accepts the signed 32-bit range. -1 becomes 0xFF 0xFF 0xFF
                                // 0xFF, and 1 becomes 0x00 0x00 0x00 0x01.
                                int[] TagDetail = new int[2];
                                byte[] byteData = new byte[4]; 
                                try
                                {
                                    // Conversion comes first here too, so bad text fails before
                                    // any address parsing or PLC access.
                                    S7.SetDIntAt(byteData, 0, Convert.ToInt32(sendPack.Value));
                                    if (sendPack.TagAddress.Contains("DB"))
                                    {
                                        TagDetail[0] = Convert.ToInt16(sendPack.TagAddress.Split('[')[0].Substring(2));
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        if (GetDevice(sendPack.DeviceID).S7Client.DBWrite(TagDetail[0], TagDetail[1], 4, byteData) != 0)
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("MB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        if (GetDevice(sendPack.DeviceID).S7Client.MBWrite(TagDetail[1], 4, byteData) != 0)
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("IB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        if (GetDevice(sendPack.DeviceID).S7Client.EBWrite(TagDetail[1], 4, byteData) != 0)
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("QB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        if (GetDevice(sendPack.DeviceID).S7Client.ABWrite(TagDetail[1], 4, byteData) != 0)
                                            return "Bad";
                                    }
                                    else
                                        return "Bad";
                                }
                                catch
                                {
                                    return "Bad";
                                }
                                return "Good";
                            }
                            else if (sendPack.TagType == "Float")
                            {
                                // Float text is parsed by Convert.ToSingle under the current
                                // culture, so its decimal separator has to match the system
                                // setting. The IEEE 754 bytes are written high byte first, so 1
                                // becomes 0x3F 0x80 0x00 0x00.
                                int[] TagDetail = new int[2];
                                byte[] byteData = new byte[4];
                                try
                                {
                                    S7.SetRealAt(byteData, 0, Convert.ToSingle(sendPack.Value));
                                    if (sendPack.TagAddress.Contains("DB"))
                                    {
                                        TagDetail[0] = Convert.ToInt16(sendPack.TagAddress.Split('[')[0].Substring(2));
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        // The four float bytes are written from the parsed offset,
                                        // as for DWord and Long.
                                        if (GetDevice(sendPack.DeviceID).S7Client.DBWrite(TagDetail[0], TagDetail[1], 4, byteData) != 0)
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("MB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        if (GetDevice(sendPack.DeviceID).S7Client.MBWrite(TagDetail[1], 4, byteData) != 0)
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("IB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        if (GetDevice(sendPack.DeviceID).S7Client.EBWrite(TagDetail[1], 4, byteData) != 0)
                                            return "Bad";
                                    }
                                    else if (sendPack.TagAddress.Contains("QB"))
                                    {
                                        TagDetail[1] = Convert.ToInt16(sendPack.TagAddress.Split('[')[1].Split(']')[0]);
                                        if (GetDevice(sendPack.DeviceID).S7Client.ABWrite(TagDetail[1], 4, byteData) != 0)
                                            return "Bad";
                                    }
                                    else
                                        return "Bad";
                                }
                                catch
                                {
                                    return "Bad";
                                }
                                return "Good";
                            }
                            // Reached on a connected device for any TagType string that matches
                            // none of the branches above. Matching is exact and case-sensitive.
                            return "This is read only variable type";
                        }
                    }
                }
                // Reached when the device lookup returns null, the client is missing, or the
                // client is not connected.
                return "Device Disconnected";
            }
            catch
            {
                // Catches exceptions raised outside the per-type try blocks, for example when
                // sendPack itself is null.
                return "Wrong data type or not in data range";
            }
        }

        /// <summary>
        /// Stops and releases the timer if one is set, then disconnects every device in
        /// _DeviceList. Any exception ends the method silently and skips the remaining devices. The
        /// devices are neither disposed nor removed here, so _DeviceList still holds them
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (checkTimer != null)
                {
                    checkTimer.Enabled = false;
                    checkTimer.Dispose();
                    // Setting the field to null makes a second Dispose call skip this block.
                    checkTimer = null;
                }
                foreach (Device dev in _DeviceList)
                {
                    dev.Disconnect();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the Device whose DeviceID equals the given string exactly. If none matches, it
        /// creates, connects and lists a new one. If the listed device's BadCount has reached 10,
        /// it removes and disposes that device and returns null. Every return path also clears
        /// _IsReading. An exception, for example from the Device constructor or from Connect, makes
        /// it return null.
        /// </summary>
        private Device GetDevice(string DeviceID)
        {
            try
            {
                Device dev = _DeviceList.Find(delegate(Device _D)
                {
                    return _D.DeviceID == DeviceID;
                });
                if (dev != null)
                {
                    // 10 is the drop level. Read caps the count there, so a device that reaches it
                    // is removed on its next lookup here.
                    if (dev.BadCount >= 10)
                    {
                        // The device is removed before it is disposed, so the next call with this
                        // ID finds nothing and builds a fresh Device. That is how a failing
                        // connection gets reopened.
                        _DeviceList.Remove(dev);
                        dev.Dispose();
                        this._IsReading = false;
                        return null;
                    }
                    else
                    {
                        this._IsReading = false;
                        return dev;
                    }
                }
                else
                {
                    // The Device is listed whether or not Connect succeeded. Read finds out
                    // through Connected() and counts failures until the drop at 10.
                    Device newDev = new Device(DeviceID);
                    newDev.Connect();
                    // Lookups in this method match on this property, so it must equal the full
                    // composite ID string.
                    newDev.DeviceID = DeviceID;
                    _DeviceList.Add(newDev);
                    this._IsReading = false;
                    return newDev;
                }
            }
            catch
            {
                this._IsReading = false;
                return null;
            }
        }

        /// <summary>
        /// Reports a fixed driver kind from the ATDriver_Server enum to the host.
        /// </summary>
        public ATDriver_Server.ATDriverTypes ATDriverType
        {
            get
            {
                return ATDriver_Server.ATDriverTypes.DTAMH_Driver;
            }
        }

        public string ChannelName
        {
            get { return _ChannelName; }
            set { _ChannelName = value; }
        }

        /// <summary>
        /// Copied into every SendPack that Read builds.
        /// </summary>
        public string ChannelAddress
        {
            get { return _ChannelAddress; }
            set { _ChannelAddress = value; }
        }

        public string DeviceName
        {
            get { return _DeviceName; }
            set { _DeviceName = value; }
        }

        /// <summary>
        /// The getter joins IP, rack, slot, refresh count and ranges with '|' in that order. The
        /// setter splits on '|' and needs at least five parts, otherwise indexing throws
        /// IndexOutOfRangeException. Parts beyond the fifth are dropped, and a '|' inside any part
        /// shifts the ones after it. Example: A|0|1|5|R sets rack 0, slot 1 and refresh count 5.
        /// </summary>
        public string DeviceID
        {
            get { return _DeviceIP + "|" + _Rack + "|" + _Slot + "|" + _CountTimes + "|" + _Ranges; }
            set { _DeviceIP = value.Split('|')[0]; _Rack = value.Split('|')[1]; _Slot = value.Split('|')[2]; _CountTimes = value.Split('|')[3]; _Ranges = value.Split('|')[4]; }
        }

        public string TagName
        {
            get { return _TagName; }
            set { _TagName = value; }
        }

        /// <summary>
        /// Read takes the tag address from this property, in the forms shown in TagDescription.
        /// </summary>
        public string TagAddress
        {
            get { return _TagAddress; }
            set { _TagAddress = value; }
        }

        /// <summary>
        /// Read and Write match this text exactly against Bool, Byte, Word, Short, DWord, Long and
        /// Float, and case matters.
        /// </summary>
        public string TagType
        {
            get { return _TagType; }
            set { _TagType = value; }
        }

        /// <summary>
        /// Stored for the host. Neither Read nor Write checks it.
        /// </summary>
        public string TagClientAccess
        {
            get { return _TagClientAccess; }
            set { _TagClientAccess = value; }
        }

        public string TagDescription
        {
            get { return _TagDescription; }
            set { _TagDescription = value; }
        }

        public string DeviceNameDesignMode
        {
            get { return _DeviceNameDesignMode; }
            set { _DeviceNameDesignMode = value; }
        }

        public string DeviceIDDesignMode
        {
            get { return _DeviceIDDesignMode; }
            set { _DeviceIDDesignMode = value; }
        }

        public string TagNameDesignMode
        {
            get { return _TagNameDesignMode; }
            set { _TagNameDesignMode = value; }
        }

        public string TagClientAccessDesignMode
        {
            get { return _TagClientAccessDesignMode; }
            set { _TagClientAccessDesignMode = value; }
        }

        public string TagAddressDesignMode
        {
            get { return _TagAddressDesignMode; }
            set { _TagAddressDesignMode = value; }
        }

        public string TagTypeDesignMode
        {
            get { return _TagTypeDesignMode; }
            set { _TagTypeDesignMode = value; }
        }

        public ATDriver_Server.ErrorCodes Error
        {
            get { return _Error; }
            set { _Error = value; }
        }

        /// <summary>
        /// Always returns null and ignores any value assigned.
        /// </summary>
        public object Driver
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Every access builds a new ctlChannelAddress bound to this driver, so two reads of the
        /// property return different controls, and the field remembers only the latest.
        /// </summary>
        public UserControl ctlChannelAddress
        {
            get
            {
                _ctlChannelAddress = new ctlChannelAddress(this);
                return _ctlChannelAddress;
            }
        }

        /// <summary>
        /// Builds a new ctlDeviceDesign bound to this driver on every access.
        /// </summary>
        public UserControl ctlDeviceDesign
        {
            get
            {
                _ctlDeviceDesign = new ctlDeviceDesign(this);
                return _ctlDeviceDesign;
            }
        }

        /// <summary>
        /// Builds a new ctlTagDesign bound to this driver on every access.
        /// </summary>
        public UserControl ctlTagDesign
        {
            get
            {
                _ctlTagDesign = new ctlTagDesign(this);
                return _ctlTagDesign;
            }
        }
    }
}

// Stand-in for the reader maker's NFC SDK (common part): the reader device is not rebuilt. A reader is a
// folder under the folder that NFC_READERS_DIR names, and a file <UID>.ndef in it is a tag lying on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NFC21_SDK_Common.Model;
using NFC21_SDK_Common.Types;

namespace NFC21_SDK_Common.Types
{
    public enum ApiType
    {
        PCSC,
        UFR
    }

    public enum ReadMode
    {
        NDEF
    }
}

namespace NFC21_SDK_Common.Model
{
    public class DeviceType
    {
        public ApiType ApiType { get; set; }
    }

    public class NfcDevice
    {
        private readonly string name;
        private readonly DeviceType type;

        public NfcDevice(string name, string serialNb, ApiType apiType, string folder)
        {
            this.name = name;
            SerialNb = serialNb;
            type = new DeviceType { ApiType = apiType };
            Folder = folder;
        }

        public string SerialNb { get; }

        internal string Folder { get; }

        public string ReaderName()
        {
            return name;
        }

        public DeviceType ReaderType()
        {
            return type;
        }
    }

    public class TagType
    {
        public string ChipName { get; set; }
    }

    public class Tag
    {
        public string UID { get; set; }
        public TagType Tag_Type { get; set; }
    }
}

namespace NFC21_SDK_Common
{
    public class ReaderConfig
    {
        public bool ReadUid { get; set; }
        public ReadMode ReadMode { get; set; }
    }

    public interface INfcApi
    {
        List<NfcDevice> GetReaders(bool refresh);

        public class NfcApiEventArgs : EventArgs
        {
            public Tag Tag { get; set; }
        }
    }

    /// <summary>
    /// What both reader APIs share: the readers are the folders under NFC_READERS_DIR/<kind>, listed
    /// in name order at each call, and a monitored reader's folder is polled for tag files.
    /// </summary>
    public abstract class FolderNfcApi : INfcApi
    {
        private const string ReadersDirVariable = "NFC_READERS_DIR";
        private const int PollMilliseconds = 100;

        private readonly string kind;
        private readonly ApiType apiType;
        private readonly Dictionary<string, CancellationTokenSource> watches = new Dictionary<string, CancellationTokenSource>();

        public event EventHandler<INfcApi.NfcApiEventArgs> OnTagRead;
        public event EventHandler<INfcApi.NfcApiEventArgs> OnTagRemoved;

        protected FolderNfcApi(string kind, ApiType apiType)
        {
            this.kind = kind;
            this.apiType = apiType;
        }

        /// <summary>Reads the tag with this UID from the bytes of its file.</summary>
        protected abstract Tag ReadTag(string uid, byte[] ndef);

        protected abstract string ReaderName(string folderName);

        public List<NfcDevice> GetReaders(bool refresh)
        {
            string root = Environment.GetEnvironmentVariable(ReadersDirVariable);
            string dir = string.IsNullOrEmpty(root) ? null : Path.Combine(root, kind);
            if (dir == null || !Directory.Exists(dir))
            {
                return new List<NfcDevice>();
            }
            return Directory.GetDirectories(dir)
                .OrderBy(path => Path.GetFileName(path), StringComparer.Ordinal)
                .Select(path => new NfcDevice(ReaderName(Path.GetFileName(path)), Path.GetFileName(path), apiType, path))
                .ToList();
        }

        public bool StartMonitoring(List<NfcDevice> devices)
        {
            lock (watches)
            {
                foreach (var device in devices.Where(d => !watches.ContainsKey(d.Folder)))
                {
                    var stop = new CancellationTokenSource();
                    watches[device.Folder] = stop;
                    new Thread(() => Watch(device.Folder, stop.Token)) { IsBackground = true }.Start();
                }
                return devices.Count > 0;
            }
        }

        public bool StopMonitoring(List<NfcDevice> devices)
        {
            lock (watches)
            {
                foreach (var device in devices.Where(d => watches.ContainsKey(d.Folder)))
                {
                    watches[device.Folder].Cancel();
                    watches.Remove(device.Folder);
                }
                return true;
            }
        }

        private void Watch(string folder, CancellationToken stop)
        {
            var present = new Dictionary<string, Tag>();
            while (!stop.IsCancellationRequested)
            {
                try
                {
                    var files = Directory.GetFiles(folder, "*.ndef").ToDictionary(file => Path.GetFileNameWithoutExtension(file));
                    foreach (var uid in present.Keys.Except(files.Keys).ToList())
                    {
                        var args = new INfcApi.NfcApiEventArgs { Tag = present[uid] };
                        present.Remove(uid);
                        OnTagRemoved?.Invoke(this, args);
                    }
                    foreach (var file in files.Where(file => !present.ContainsKey(file.Key)))
                    {
                        var tag = ReadTag(file.Key, File.ReadAllBytes(file.Value));
                        present[file.Key] = tag;
                        OnTagRead?.Invoke(this, new INfcApi.NfcApiEventArgs { Tag = tag });
                    }
                }
                catch (Exception)
                {
                    // A folder that is gone or a file still being written is read again at the next poll.
                }
                stop.WaitHandle.WaitOne(PollMilliseconds);
            }
        }
    }
}

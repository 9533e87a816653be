// Stands in for Plugin.NFC: the reader the app listens to; the Platform stand-in holds a tag to it.
using System;
using System.Linq;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Platform")]

namespace Plugin.NFC
{
    public interface ITagInfo
    {
        string SerialNumber { get; }
        byte[] Identifier { get; }
    }

    public interface INFC
    {
        bool IsAvailable { get; }
        bool IsEnabled { get; }
        void StartListening();
        void StopListening();
        event Action<ITagInfo, bool> OnTagDiscovered;
        event Action<ITagInfo> OnMessageReceived;
        event Action<ITagInfo> OnMessagePublished;
    }

    public static class CrossNFC
    {
        internal static readonly Reader Device = new Reader();
        public static INFC Current => Device;
    }

    public static class NFCUtils
    {
        public static string ByteArrayToHexString(byte[] bytes, string separator) =>
            string.Join(separator ?? "", bytes.Select(b => b.ToString("X2")));
    }

    class Tag : ITagInfo
    {
        public byte[] Identifier { get; set; }
        public string SerialNumber => NFCUtils.ByteArrayToHexString(Identifier, null);
    }

#pragma warning disable CS0067 // OnTagDiscovered and OnMessagePublished are raised only when writing tags
    class Reader : INFC
    {
        internal bool Listening;
        /// <summary>
        /// Both always report true in this stub, whereas Plugin.NFC reports whether the device has
        /// NFC hardware and whether the user has NFC turned on.
        /// </summary>
        public bool IsAvailable => true;
        public bool IsEnabled => true;
        public void StartListening() => Listening = true;
        public void StopListening() => Listening = false;
        public event Action<ITagInfo, bool> OnTagDiscovered;
        public event Action<ITagInfo> OnMessageReceived;
        public event Action<ITagInfo> OnMessagePublished;

        // A tag held to the phone while listening is read as a message; the other two events belong to writing.
        internal void Hold(string hex)
        {
            if (!Listening) return;
            var id = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
            OnMessageReceived?.Invoke(new Tag { Identifier = id });
        }
    }
}

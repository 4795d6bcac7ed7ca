// Plain stand-in for the engine.
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Ping
    {
        int t = -1;

        public Ping(string address)
        {
            var p = new System.Net.NetworkInformation.Ping();
            p.SendPingAsync(address, 3000).ContinueWith(r =>
            {
                if (r.IsCompletedSuccessfully && r.Result.Status == IPStatus.Success) t = (int)r.Result.RoundtripTime;
                p.Dispose();
            });
        }

        public bool isDone => t >= 0;
        public int time => t;
        public void DestroyPing() { }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new();
        readonly Task<byte[]> task;
        public WWW(string url) { task = http.GetByteArrayAsync(url); }
        public byte[] bytes => task.IsCompletedSuccessfully ? task.Result : new byte[0];
        public override bool keepWaiting => !task.IsCompleted;
        public void Dispose() { }
    }
}

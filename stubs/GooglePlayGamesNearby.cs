// Stand-in for Google Play Games Nearby connections (GooglePlayGames.BasicApi.Nearby): advertising, discovery,
// connection requests and messages passed between games through the relay folder.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Nearby
{
    public class EndpointDetails
    {
        public string EndpointId { get; private set; }
        public string DeviceId { get; private set; }
        public string Name { get; private set; }

        internal EndpointDetails(string endpointId, string deviceId, string name)
        {
            EndpointId = endpointId;
            DeviceId = deviceId;
            Name = name;
        }
    }

    public class ConnectionRequest
    {
        public EndpointDetails RemoteEndpoint { get; private set; }
        public byte[] Payload { get; private set; }

        internal ConnectionRequest(EndpointDetails remote, byte[] payload)
        {
            RemoteEndpoint = remote;
            Payload = payload;
        }
    }

    public class ConnectionResponse
    {
        public enum Status { Accepted }

        /// <summary>
        /// Status has only Accepted here, and ResponseStatus always returns it; Play Games can also
        /// report a rejection or an error.
        /// </summary>
        public Status ResponseStatus { get { return Status.Accepted; } }
        public byte[] Payload { get; private set; }

        internal ConnectionResponse(byte[] payload)
        {
            Payload = payload;
        }
    }

    public class AdvertisingResult
    {
        /// <summary>
        /// Always Success here, while in Play Games advertising can fail and this status reports
        /// it.
        /// </summary>
        public ResponseStatus Status { get { return ResponseStatus.Success; } }
    }

    public interface IDiscoveryListener
    {
        void OnEndpointFound(EndpointDetails discoveredEndpoint);
        void OnEndpointLost(string lostEndpointId);
    }

    public interface IMessageListener
    {
        void OnMessageReceived(string remoteEndpointId, byte[] data, bool isReliableMessage);
        void OnRemoteEndpointDisconnected(string remoteEndpointId);
    }

    // Folder layout: nearby/adverts/<endpoint> (advertised name, alive while advertising), nearby/alive/<endpoint>
    // (while connected), nearby/inbox/<endpoint>/ (Q request, A accepted, D data, X disconnected).
    public class NearbyConnectionClient
    {
        const string ServiceId = "drag-racing";
        readonly PlayGamesPlatform platform;
        readonly string endpointId = Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly string deviceId = Environment.MachineName + "/" + Environment.ProcessId;
        string advertised;
        Action<ConnectionRequest> requestCallback;
        IDiscoveryListener discovery;
        readonly HashSet<string> found = new HashSet<string>();
        readonly Dictionary<string, KeyValuePair<Action<ConnectionResponse>, IMessageListener>> requests =
            new Dictionary<string, KeyValuePair<Action<ConnectionResponse>, IMessageListener>>();
        readonly Dictionary<string, IMessageListener> connections = new Dictionary<string, IMessageListener>();

        internal NearbyConnectionClient(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        /// <summary>
        /// Gives the fixed service id, where Play Games gives the app's bundle identifier.
        /// </summary>
        public string GetAppBundleId()
        {
            return ServiceId;
        }

        public string GetServiceId()
        {
            return ServiceId;
        }

        public string LocalEndpointId()
        {
            return endpointId;
        }

        /// <summary>
        /// appIdentifiers and advertisingDuration are ignored, so the advert stays until
        /// StopAdvertising; Play Games ends advertising after the given duration.
        /// </summary>
        public void StartAdvertising(string name, List<string> appIdentifiers, TimeSpan advertisingDuration,
            Action<AdvertisingResult> resultCallback, Action<ConnectionRequest> connectionRequestCallback)
        {
            advertised = name;
            requestCallback = connectionRequestCallback;
            Relay.Write(Path.Combine(Relay.Dir("nearby", "adverts"), endpointId), name);
            Debug.Log("Nearby: advertising " + name);
            platform.Later(() => resultCallback(new AdvertisingResult()));
        }

        public void StopAdvertising()
        {
            advertised = null;
            File.Delete(Path.Combine(Relay.Dir("nearby", "adverts"), endpointId));
        }

        /// <summary>
        /// serviceId and advertisingDuration are ignored: every live advert except this endpoint's
        /// own is reported, and discovery runs until StopDiscovery.
        /// </summary>
        public void StartDiscovery(string serviceId, TimeSpan advertisingDuration, IDiscoveryListener listener)
        {
            discovery = listener;
            found.Clear();
            Debug.Log("Nearby: discovering");
        }

        public void StopDiscovery(string serviceId)
        {
            discovery = null;
        }

        public void SendConnectionRequest(string name, string remoteEndpointId, byte[] payload,
            Action<ConnectionResponse> responseCallback, IMessageListener listener)
        {
            requests[remoteEndpointId] = new KeyValuePair<Action<ConnectionResponse>, IMessageListener>(responseCallback, listener);
            Relay.Touch(Path.Combine(Relay.Dir("nearby", "alive"), endpointId));
            Send(remoteEndpointId, payload, "Q", name);
        }

        public void AcceptConnectionRequest(string remoteEndpointId, byte[] payload, IMessageListener listener)
        {
            connections[remoteEndpointId] = listener;
            Relay.Touch(Path.Combine(Relay.Dir("nearby", "alive"), endpointId));
            Send(remoteEndpointId, payload, "A", string.Empty);
        }

        public void SendReliable(List<string> recipients, byte[] data)
        {
            foreach (string r in recipients)
                if (connections.ContainsKey(r))
                    Send(r, data, "D", "1");
        }

        /// <summary>
        /// Differs from SendReliable only in the flag passed to Send; Play Games may drop
        /// unreliable messages.
        /// </summary>
        public void SendUnreliable(List<string> recipients, byte[] data)
        {
            foreach (string r in recipients)
                if (connections.ContainsKey(r))
                    Send(r, data, "D", "0");
        }

        public void StopAllConnections()
        {
            foreach (string r in connections.Keys)
                Send(r, new byte[0], "X", string.Empty);
            connections.Clear();
            requests.Clear();
            Debug.Log("Nearby: all connections stopped");
        }

        void Send(string to, byte[] payload, string kind, string extra)
        {
            Relay.Post(Relay.Dir("nearby", "inbox", to), payload, kind, endpointId, deviceId, extra);
        }

        internal void Pump(bool beat)
        {
            foreach (KeyValuePair<string[], byte[]> letter in Relay.Take(Relay.Dir("nearby", "inbox", endpointId)))
            {
                string[] f = letter.Key;
                string from = f[1];
                KeyValuePair<Action<ConnectionResponse>, IMessageListener> request;
                IMessageListener listener;
                if (f[0] == "Q" && advertised != null)
                    Relay.Run(() => requestCallback(new ConnectionRequest(new EndpointDetails(from, f[2], f[3]), letter.Value)));
                else if (f[0] == "A" && requests.TryGetValue(from, out request))
                {
                    requests.Remove(from);
                    connections[from] = request.Value;
                    Relay.Run(() => request.Key(new ConnectionResponse(letter.Value)));
                }
                else if (f[0] == "D" && connections.TryGetValue(from, out listener))
                    Relay.Run(() => listener.OnMessageReceived(from, letter.Value, f[3] == "1"));
                else if (f[0] == "X")
                    Lost(from);
            }
            if (!beat)
                return;
            if (advertised != null)
                Relay.Touch(Path.Combine(Relay.Dir("nearby", "adverts"), endpointId));
            if (connections.Count > 0 || requests.Count > 0)
                Relay.Touch(Path.Combine(Relay.Dir("nearby", "alive"), endpointId));
            foreach (string remote in new List<string>(connections.Keys))
                if (!Relay.Alive(Path.Combine(Relay.Dir("nearby", "alive"), remote)))
                    Lost(remote);
            if (discovery == null)
                return;
            IDiscoveryListener listening = discovery;
            HashSet<string> seen = new HashSet<string>();
            foreach (string file in Directory.GetFiles(Relay.Dir("nearby", "adverts")))
            {
                string id = Path.GetFileName(file);
                string name = Relay.Text(file);
                if (id == endpointId || name == null || !Relay.Alive(file))
                    continue;
                seen.Add(id);
                if (found.Add(id))
                {
                    Debug.Log("Nearby: found " + name);
                    Relay.Run(() => listening.OnEndpointFound(new EndpointDetails(id, string.Empty, name)));
                }
            }
            foreach (string id in new List<string>(found))
                if (!seen.Contains(id))
                {
                    found.Remove(id);
                    Relay.Run(() => listening.OnEndpointLost(id));
                }
        }

        void Lost(string remote)
        {
            IMessageListener listener;
            if (!connections.TryGetValue(remote, out listener))
                return;
            connections.Remove(remote);
            Debug.Log("Nearby: " + remote + " disconnected");
            Relay.Run(() => listener.OnRemoteEndpointDisconnected(remote));
        }
    }
}

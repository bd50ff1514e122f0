// Stand-in for the game's backend server: answers the game's signed commands (Initialize, Sync, InAppValidation)
// on 127.0.0.1, keeping accounts and saves in memory; sends the config it was started with and gives its coupon.
// Written from the game's callers (ServerCommandManager, GameCommandManager, InAppManager).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class BackendServer
{
    private class Account
    {
        public long UserId;
        public long DeviceId;
        public long PlayerSaveId;
        public JObject Save;
    }

    private static readonly JsonSerializerSettings _jsonSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

    private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>();
    private HttpListener _listener;
    private volatile bool _stopped;
    private long _lastId;

    // Sent with every answer as the game's config (GameConfig JSON; null sends none).
    public JObject Config;

    // Coins given at Initialize to each account whose game has not recorded this coupon's RDC stamp yet (0 gives none).
    public long CouponValue;
    private readonly long _couponStamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    // Arguments: PORT [--config FILE] [--coupon N]
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8642;
        BackendServer server = new BackendServer();
        int option = Array.IndexOf(args, "--config");
        if (option >= 0)
        {
            server.Config = JObject.Parse(File.ReadAllText(args[option + 1]));
        }
        option = Array.IndexOf(args, "--coupon");
        if (option >= 0)
        {
            server.CouponValue = long.Parse(args[option + 1]);
        }
        server.Start(port);
        Console.WriteLine("Backend stand-in listening on http://127.0.0.1:" + port + "/ (Ctrl+C stops it)");
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start(int port)
    {
        _listener = new HttpListener();
        _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        _listener.Start();
        new Thread(Listen) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        _stopped = true;
        _listener.Close();
    }

    private void Listen()
    {
        while (!_stopped)
        {
            try
            {
                HttpListenerContext context = _listener.GetContext();
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string reply;
                try
                {
                    reply = Answer(body);
                }
                catch (Exception)
                {
                    reply = Reply(null, "Bad request");
                }
                byte[] answer = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
            catch (Exception e) when (_stopped || e is HttpListenerException || e is IOException)
            {
                // stopped, or the game gave up on this request
            }
        }
    }

    private string Answer(string body)
    {
        JObject request = JsonConvert.DeserializeObject<JObject>(body, _jsonSettings);
        string command = (string)request["cmd"];
        string data = (string)request["cmdData"] ?? string.Empty;
        if ((string)request["hash"] != HashSpecific(command, data, (string)request["platform"]))
        {
            Console.WriteLine(command + ": wrong hash, refused");
            return Reply(null, "Access Forbidden");
        }
        JToken param = JsonConvert.DeserializeObject<JToken>(data, _jsonSettings);
        Account account = FindAccount(request["account"]);
        switch (command)
        {
            case "Initialize":
                bool newerSave = account.Save != null && Stamp(account.Save["stamp"]) > Stamp(param["stamp"]);
                JObject coupon = null;
                if (CouponValue > 0 && Stamp(param["rdcs"]) < _couponStamp)
                {
                    coupon = new JObject { ["rdcStamp"] = _couponStamp, ["couponValue"] = CouponValue };
                }
                Console.WriteLine("Initialize: user " + account.UserId + ", game's stamp " + Stamp(param["stamp"]) + (newerSave ? ", sends its newer save" : "") + (coupon != null ? ", gives a coupon of " + CouponValue : ""));
                return Reply(new JObject
                {
                    ["account"] = new JObject { ["userId"] = account.UserId, ["deviceId"] = account.DeviceId, ["playerSaveId"] = account.PlayerSaveId },
                    ["gameSave"] = newerSave ? account.Save : null,
                    ["coupon"] = coupon,
                }, null);
            case "Sync":
                long gameStamp = Stamp(param["stamp"]);
                long stamp = Math.Max(gameStamp, account.Save == null ? 0 : Stamp(account.Save["stamp"])) + 1;
                param["stamp"] = stamp;
                account.Save = (JObject)param;
                Console.WriteLine("Sync: user " + account.UserId + ", save stored, stamp " + gameStamp + " -> " + stamp);
                return Reply(param, null);
            case "InAppValidation":
                Console.WriteLine("InAppValidation: purchase " + param["transactionId"] + " not paid, invalid");
                return Reply(new JObject { ["purchaseIsValid"] = false, ["purchaseID"] = param["transactionId"] }, null);
            default:
                Console.WriteLine(command + ": unknown command");
                return Reply(null, "Unknown command " + command);
        }
    }

    // The account of the request's device id; a new device gets new ids.
    private Account FindAccount(JToken requestAccount)
    {
        string deviceUid = (string)requestAccount?["deviceUid"] ?? string.Empty;
        if (!_accounts.TryGetValue(deviceUid, out Account account))
        {
            account = new Account { UserId = ++_lastId, DeviceId = ++_lastId, PlayerSaveId = ++_lastId };
            _accounts[deviceUid] = account;
        }
        return account;
    }

    // A stamp as the game writes it: a plain number, or {"Value": n} without the game's converter.
    private static long Stamp(JToken token)
    {
        JToken value = token is JObject holder ? holder.Properties().First().Value : token;
        return value == null || value.Type == JTokenType.Null ? 0 : (long)value;
    }

    // CommandJSONResponse {data, hash, error}; data is the GameCommandResult<T> JSON, signed as the game checks it.
    private string Reply(JToken response, string error)
    {
        string data = error == null ? new JObject { ["response"] = response, ["channel"] = 0, ["config"] = Config }.ToString(Formatting.None) : string.Empty;
        return new JObject
        {
            ["data"] = data,
            ["hash"] = error == null ? HashSpecific(data) : string.Empty,
            ["error"] = error ?? string.Empty,
        }.ToString(Formatting.None);
    }

    // Same as the game's HypercubeUtils.HashSpecific: lowercase hex SHA-256 of UTF-8 of the concatenated parts.
    private static string HashSpecific(params string[] parts)
    {
        return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(string.Concat(parts))));
    }
}

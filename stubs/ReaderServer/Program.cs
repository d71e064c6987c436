// Runs the replacement of the reader's web server on 127.0.0.1 until stopped (settings: see README).
using System;
using System.IO;
using System.Threading;

var port = int.Parse(Environment.GetEnvironmentVariable("READER_SERVER_PORT") is string p && p.Length > 0 ? p : "8765");
var server = new ReaderServer(Path.Combine(AppContext.BaseDirectory, "data"), port);
if (Environment.GetEnvironmentVariable("READER_SERVER_VERSION") is string v && v.Length > 0) server.Version = v;
if (int.TryParse(Environment.GetEnvironmentVariable("READER_SERVER_DEVICE_LIMIT"), out var limit)) server.DeviceLimit = limit;
server.Start();
Console.Error.WriteLine("reader server on http://127.0.0.1:" + port + "/");
Thread.Sleep(Timeout.Infinite);

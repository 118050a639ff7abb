/*
 * Runs a loop that reads length-prefixed JSON strings from standard input, saves each one to a new
 * file and answers with a length-prefixed JSON status string on standard output. RegisterServices
 * must run first, because the log file and the output folder both depend on the registered
 * environment service. Each saved file goes into a "Browser Links" folder, and its name is a tick
 * count that always rises. The finally block in Main releases the logging and services when input
 * ends or an exception escapes.
 */
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.Core.Architecture.Logging.Direct;
using WelmeLio.Core.Architecture.ZoneManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using VelriTro.MessageHost.Services;

namespace VelriTro.MessageHost
{
   class Program
   {
      /// <summary>
      /// Kept so that UnRegisterServices can close the log file after the sinks writing to it are
      /// cleared.
      /// </summary>
      static LogFile _lfAppLog;
      /// <summary>
      /// Stays null until the first GetOutputRoot call, which sets it once.
      /// </summary>
      static string _rootPath = null;
      static long _lastTicks = 0;

      public static void Main(string[] args)
      {
         try
         {

            RegisterServices();  

            string msgIn;

            // Read returns null when fewer than four header bytes arrive, which ends the loop.
            while ((msgIn = Read()) != null)
            {
               Write(ProcessMessage(msgIn));

            }
         }

         finally
         {
            UnRegisterServices();
         }

      }

      /// <summary>
      /// Each message gets its own file, opened with append false so it overwrites. Any exception,
      /// including one from path creation, gives "ERROR".
      /// </summary>
      static string ProcessMessage(string data)
      {
         try
         {
            using (var file = new System.IO.StreamWriter(MakeOutputPath(), false, Encoding.UTF8))
            {
               file.WriteLine(data);
               file.WriteLine();
               return "SUCESS";
            }
         }
         catch
         {
            return "ERROR";
         }
      }

      static string Read()
      {
         var stream = Console.OpenStandardInput();
         var length = new byte[4];
         if (stream.Read(length, 0, 4) < 4)
            return null;
         // BitConverter uses the machine's byte order, while Write emits the length little-endian.
         byte[] input = new byte[System.BitConverter.ToInt32(length, 0)];

         int total = 0;
         // Stream.Read may return fewer bytes than asked. If input ends early, only the bytes
         // received are decoded.
         while (total < input.Length)
         {
            int count = stream.Read(input, total, input.Length - total);
            if (count <= 0)
               break;
            total += count;
         }

         return WelmeLio.Core.Text.Serialisation.JSON.JSON.Decode<string>(Encoding.UTF8.GetString(input, 0, total));
      }

      static void Write(string data)
      {
         var json = WelmeLio.Core.Text.Serialisation.JSON.JSON.Encode(data);

         var bytes = Encoding.UTF8.GetBytes(json);

         Stream stdout = Console.OpenStandardOutput();

         // Writes the length little-endian, for example 300 gives 0x2C, 0x01, 0x00, 0x00.
         stdout.WriteByte((byte)((bytes.Length >> 0) & 0xFF));
         stdout.WriteByte((byte)((bytes.Length >> 8) & 0xFF));
         stdout.WriteByte((byte)((bytes.Length >> 16) & 0xFF));
         stdout.WriteByte((byte)((bytes.Length >> 24) & 0xFF));
         stdout.Write(bytes, 0, bytes.Length);
         stdout.Flush();

      }

      static private void RegisterServices()
      {
         ZoneApplication.Current.Services.RegisterService<IAppProductService, AppProductMessageHostService>(false);

         ZoneApplication.Current.Services.RegisterService<IAppFacilitiesService, AppFacilitiesService>(false);
         ZoneApplication.Current.Services.RegisterService<IAppEnvironmentService, AppEnvironmentLocalService>(false);

         // This needs IAppEnvironmentService, so it must come after that registration.
         _lfAppLog = new LogFile(ZoneApplication.Current.Services.Locate<IAppEnvironmentService>().UserDataPath);

         WelmeLio.Core.Architecture.Logging.AppLog.Output.Sinks.Add(new WelmeLio.Core.Architecture.Logging.LogSinks.LogFileSink(WelmeLio.Core.Architecture.Logging.Components.MessageType.AllNonDebug, WelmeLio.Core.Architecture.Logging.Components.AdditionalInfo.Basic, _lfAppLog));
      }

      static private void UnRegisterServices()
      {
         WelmeLio.Core.Architecture.Logging.AppLog.Output.Sinks.Clear(true);

         if (_lfAppLog != null)
         {
            _lfAppLog.Close();
            _lfAppLog = null;
         }

         ZoneApplication.Current.Services.Remove<IAppProductService>();

         ZoneApplication.Current.Services.Remove<IAppFacilitiesService>();
         ZoneApplication.Current.Services.Remove<IAppEnvironmentService>();
      }

      static string MakeOutputPath()
      {
         var root = GetOutputRoot();
         // If the clock tick repeats, for example two calls at tick 1000, the second call gets
         // 1001, so no earlier file is overwritten.
         _lastTicks = Math.Max(DateTime.Now.Ticks, _lastTicks + 1);
         return System.IO.Path.Combine(root, _lastTicks + ".json");
      }

      static string GetOutputRoot()
      {
         if (_rootPath != null)
            return _rootPath;

         // GetDirectoryName drops the last segment of ExeDirectory before the folder name is
         // appended.
         _rootPath = System.IO.Path.GetDirectoryName(ZoneApplication.Current.Services.Locate<IAppEnvironmentService>().ExeDirectory);
         _rootPath = System.IO.Path.Combine(_rootPath, "Browser Links");

         System.IO.Directory.CreateDirectory(_rootPath);

         return _rootPath;

      }
   }
}

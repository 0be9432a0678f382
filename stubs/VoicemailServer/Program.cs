// Starts the voicemail server replacement (VoicemailStubServer) and runs it until Ctrl+C:
//   dotnet run --project stubs/VoicemailServer -- --listen 127.0.0.1:8765 [--voicemail 201=greeting.wav ...]
using System;
using System.Collections.Generic;
using System.Threading;

namespace VoicemailStub
{
    static class Program
    {
        static int Main(string[] args)
        {
            string listen = null;
            var voicemails = new List<string[]>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--listen") listen = args[i + 1];
                else if (args[i] == "--voicemail") voicemails.Add(args[i + 1].Split('=', 2));
            }
            int colon = listen == null ? -1 : listen.LastIndexOf(':');
            if (colon < 0 || args.Length % 2 != 0 || voicemails.Exists(v => v.Length != 2))
            {
                Console.Error.WriteLine("usage: VoicemailServer --listen 127.0.0.1:PORT [--voicemail USER=FILE.wav ...]");
                return 2;
            }

            using (var server = new VoicemailStubServer(listen.Substring(0, colon), int.Parse(listen.Substring(colon + 1))))
            {
                foreach (var voicemail in voicemails)
                    server.AddVoicemail(voicemail[0], voicemail[1]);
                Console.WriteLine("Voicemail stub server listening on http://" + listen + "/srpc/ (Ctrl+C stops it)");

                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
            return 0;
        }
    }
}

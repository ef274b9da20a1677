// Stand-in glue for the UnityJulius native plug-in (stubs/Native/julius.c): hands the engine the player's clock
// and its settings (the sentence heard, the microphone's WAV), read when it listens, and keeps the frame loop in
// step with it while it listens.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace StubHost
{
    static unsafe class JuliusBridge
    {
        [DllImport("UnityJulius")]
        static extern void unityjulius_stub_bind(delegate* unmanaged<double> now, delegate* unmanaged<int, byte*, int, int> setting, delegate* unmanaged<void> listening);

        [DllImport("UnityJulius")]
        static extern int unityjulius_stub_due(double time);

        [DllImport("UnityJulius")]
        static extern int unityjulius_stub_listening();

#pragma warning disable CA2255 // the player and the tests load this library, so it binds itself
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Bind()
        {
            try { unityjulius_stub_bind(&Now, &Setting, &Listening); }
            catch (DllNotFoundException) { } // no native library beside this one: nothing to bind
            catch (EntryPointNotFoundException) { }
        }

        [UnmanagedCallersOnly]
        static double Now() => UnityEngine.Time.realtimeSinceStartup;

        /// <summary>The engine's listening thread starts: from the next frame on, each frame ends when the engine has done what its time brings.</summary>
        [UnmanagedCallersOnly]
        static void Listening() => Engine.Post(KeepPace);

        static void KeepPace()
        {
            if (unityjulius_stub_listening() == 0) return;
            double now = UnityEngine.Time.realtimeSinceStartup;
            if (unityjulius_stub_due(now) != 0) Engine.Track(Task.Run(() => { while (unityjulius_stub_due(now) != 0) Thread.Sleep(1); }));
            Engine.Post(KeepPace);
        }

        /// <summary>Setting 0 is the sentence heard, 1 the microphone's WAV file, as UTF-8 into buf; its length.</summary>
        [UnmanagedCallersOnly]
        static int Setting(int which, byte* buf, int size)
        {
            byte[] value = Encoding.UTF8.GetBytes((which == 0 ? Settings.JuliusHeard : Settings.MicrophoneWav) ?? "");
            if (value.Length >= size) return value.Length;
            Marshal.Copy(value, 0, (IntPtr)buf, value.Length);
            buf[value.Length] = 0;
            return value.Length;
        }
    }
}

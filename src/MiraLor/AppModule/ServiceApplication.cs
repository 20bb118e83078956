using QuareFen.Logging;
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace MiraLor.AppModule
{
    /// <summary>
    /// Single-instance guard (a named mutex held by the first instance) and the listener for the
    /// quit command that another process sends over a named pipe.
    /// </summary>
    public class ServiceApplication : IDisposable
    {
        public const string QuitCommand = "Quit!";
        private const string TAG = nameof(ServiceApplication);

        private readonly Mutex mutex;
        private bool ownsMutex;
        private CancellationTokenSource listening;
        private volatile NamedPipeServerStream currentServer;

        public ServiceApplication(string instanceName)
        {
            mutex = new Mutex(false, instanceName);
        }

        public bool IsAlreadyRunning()
        {
            if (!ownsMutex)
            {
                try
                {
                    ownsMutex = mutex.WaitOne(0);
                }
                catch (AbandonedMutexException)
                {
                    // The previous owner ended without releasing it; the mutex is now ours.
                    ownsMutex = true;
                }
            }
            return !ownsMutex;
        }

        public void ListenForQuitCommand(string pipeName, Action quitCommandReceived)
        {
            listening = new CancellationTokenSource();
            CancellationToken token = listening.Token;
            var thread = new Thread(() => Listen(pipeName, quitCommandReceived, token));
            thread.IsBackground = true;
            thread.Name = "Quit command listener";
            thread.Start();
        }

        /// <summary>
        /// Serves one client at a time: reads everything it writes until it closes, then waits for
        /// the next one, until Dispose cancels the wait.
        /// </summary>
        private void Listen(string pipeName, Action quitCommandReceived, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    using (var server = new NamedPipeServerStream(pipeName, PipeDirection.In, 1,
                        PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        currentServer = server;
                        server.WaitForConnectionAsync(token).GetAwaiter().GetResult();
                        string text;
                        using (var reader = new StreamReader(server))
                        {
                            text = reader.ReadToEnd();
                        }

                        Log.WriteRelease(TAG, "Pipe {0} received: {1}", pipeName, text);
                        if (text == QuitCommand)
                        {
                            quitCommandReceived();
                        }
                    }
                }
                catch (Exception) when (token.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception e)
                {
                    Log.WriteRelease(TAG, "Pipe {0} failed: {1}", pipeName, e.ToString());
                    // Waits before the next attempt so a pipe that cannot be opened does not spin.
                    token.WaitHandle.WaitOne(TimeSpan.FromSeconds(1));
                }
            }
            Log.WriteRelease(TAG, "Stopped listening on pipe {0}", pipeName);
        }

        public void Dispose()
        {
            // Cancelling ends the wait on Windows; disposing the pipe also ends it where the
            // runtime ignores the cancellation (Mono).
            listening?.Cancel();
            currentServer?.Dispose();
            if (ownsMutex)
            {
                try
                {
                    mutex.ReleaseMutex();
                }
                catch (ApplicationException e)
                {
                    // Only the owning thread may release; closing the handle below still frees
                    // the name once this process ends.
                    Log.WriteRelease(TAG, "Failed to release the instance mutex: {0}", e.Message);
                }
                ownsMutex = false;
            }
            mutex.Dispose();
        }
    }
}

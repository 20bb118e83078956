// Stand-in for the account and licensing platform: logs what it would send; unpaid, no user signed in unless a test's own call says so.
using MiraLor.AppMode;
using QuareFen.Logging;
using QuareFen.Telemetry;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiraLor.MSConnect
{
    public class MSConnect
    {
        private const string TAG = "MSConnect";

        private MSConnect()
        { }

        public static MSConnect Instance { get; } = new MSConnect();

        public event EventHandler InitFinished;

        public ApplicationMode ApplicationMode { get; } = new ApplicationMode();

        public MSConnectUser CurrentUser { get; } = new MSConnectUser();

        public Api Api { get; } = new Api();

        /// <summary>
        /// Nothing to contact here: logs the init request, then raises InitFinished before the
        /// returned task completes.
        /// </summary>
        public Task InitAsync(string language, IEnumerable<string> features, MsTelemetry telemetry, MiraLor.Logging.Logger logger)
        {
            logger.Write(TAG, string.Format("Init: language {0}, features [{1}], telemetry host {2}",
                language, string.Join(", ", features), telemetry.Host));
            InitFinished?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        /// <summary>
        /// A fresh one-time code per call for a signed-in user; without one the task fails.
        /// </summary>
        public Task<string> GetExchangeCodeParameters()
        {
            if (!CurrentUser.IsLogged)
            {
                Log.WriteRelease(TAG, "Exchange code requested with no user signed in.");
                return Task.FromException<string>(new InvalidOperationException("No user is signed in."));
            }

            Log.WriteRelease(TAG, "Exchange code requested.");
            return Task.FromResult("exchange_code=" + Guid.NewGuid().ToString("N"));
        }
    }

    public class MSConnectUser
    {
        public bool IsLogged { get; private set; }

        /// <summary>
        /// Only tests call this; nothing in the updater signs a user in.
        /// </summary>
        public void SignIn(string account)
        {
            IsLogged = true;
            Log.WriteRelease("MSConnect", "User signed in: {0}", account);
        }
    }

    public class MSConnectLanguageProvider
    {
        public string GetLanguageOrDefault(string defaultLanguage)
        {
            return defaultLanguage;
        }
    }
}

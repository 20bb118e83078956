/*
 * Base for clickable notifications, plus the title and content record they are built from.
 * Subclasses implement Show and Hide and, when clicked, pass an action string to ExecuteAction.
 * That string takes one of two paths: an absolute http or https URL is opened through the shell,
 * with an account token added when the user is logged in, while any other string is looked up as
 * an application module whose executable is started. Failures on either path are logged, not
 * thrown.
 */
using MiraLor.InstanceRunner;
using QuareFen.Modules;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using QuareFen.Logging;
using MiraLor.MSConnect;

namespace AutoUpdate.Notifications
{
    public abstract class Notification
    {
        internal abstract void Show();
        internal abstract void Hide();

        /// <summary>
        /// Subclasses call this from click and activation handlers, so the catch below keeps any
        /// lookup or launch error from escaping; whether the launch succeeded is only logged.
        /// </summary>
        protected static async Task ExecuteAction(string actionUrl, bool isUserLogged)
        {
            // We don't want the execution of the url to throw an exception outside the Class.
            try
            {
                if (IsValidUrl(actionUrl))
                {
                    string resultUrl = await AddAccountTokenIfLogged(actionUrl, isUserLogged);
                    TryOpenUri(resultUrl);
                }
                else
                {
                    OfficeSuiteApplications app = new OfficeSuiteApplications();

                    if (app.TryGetModule(actionUrl, out Modules module))
                    {
                        TryOpenModule(module);
                    }
                    else
                    {
                        Log.WriteRelease(nameof(Notification), "Failed executing notification Url. Invalid module or url.");
                    }
                }
            }
            catch (Exception e)
            {
                Log.WriteRelease(nameof(Notification), e.ToString());
            }
        }

        /// <summary>
        /// Returns the URL unchanged when the user is not logged in or when adding the token
        /// throws, so a token failure still opens the plain URL.
        /// </summary>
        private static async Task<string> AddAccountTokenIfLogged(string actionUrl, bool isLogged)
        {
            string resultUrl = actionUrl;
            if (isLogged)
            {
                try
                {
                    resultUrl = await UrlAccountToken.AddAccountToken(actionUrl);
                }
                catch (Exception e)
                {
                    Log.WriteRelease(nameof(OfficeSuiteToastNotification), e.ToString());
                }
            }
            return resultUrl;
        }


        /// <summary>
        /// False means Process.Start threw; the error is logged.
        /// </summary>
        private static bool TryOpenUri(string notificationUrl)
        {
            try
            {
                Process.Start(notificationUrl);
                return true;
            }
            catch (Exception e)
            {
                Log.WriteRelease(nameof(Notification), "Failed executing notification Url");
                Log.WriteRelease(nameof(Notification), e.ToString());
            }

            return false;
        }

        private static bool TryOpenModule(QuareFen.Modules.Modules module)
        {
            try
            {
                string moduleExeName = OfficeSuiteApplications.GetExeFileName(module);

                Process.Start(moduleExeName);
                return true;
            }
            catch (Exception e)
            {
                string TAG = nameof(Notification);

                Log.WriteRelease(TAG, "Failed to open module {0}", module);
                Log.WriteRelease(TAG, e.ToString());
            }

            return false;
        }

        /// <summary>
        /// Only absolute URIs with an http or https scheme pass; relative strings, other schemes
        /// and null give false.
        /// </summary>
        private static bool IsValidUrl(string url)
        {
            bool isValid = false;
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri resultUri))
            {
                isValid = resultUri.Scheme == Uri.UriSchemeHttp ||
                            resultUri.Scheme == Uri.UriSchemeHttps;
            }
            return isValid;
        }
    }

    /// <summary>
    /// Title and content are fixed at construction; Logo and ActionUrl are optional and may be set
    /// later.
    /// </summary>
    public class NotificationDetails
    {
        public NotificationDetails(string title, string content)
        {
            // Null, empty or whitespace-only text is rejected with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(title))
            {
                throw new ArgumentNullException(nameof(title));
            }

            if (string.IsNullOrWhiteSpace(content))
            {
                throw new ArgumentNullException(nameof(content));
            }

            Title = title;
            Content = content;
        }

        public string Title { get; private set; }
        public string Content { get; private set; }
        public string Logo { get; set; }
        public string ActionUrl { get; set; }
    }
}

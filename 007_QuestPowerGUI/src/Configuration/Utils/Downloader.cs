/*
 * Wraps WebClient behind the IDownloader interface so that update code such as ProductUpdater can
 * download files through an abstraction. The constructor sets default credentials for the client
 * and for any configured proxy. GetWebRequest adjusts each plain-HTTP request before it is sent.
 * Each member declared on IDownloader itself is implemented explicitly and forwards straight to
 * the WebClient member of the same name, so the events, credentials, proxy and busy state seen
 * through the interface are WebClient's own.
 */
using System;
using System.Net;

namespace Quest.PowerGUI.Configuration.Utils
{
    /// <summary>
    /// Lists the WebClient members that ProductUpdater relies on, so any type offering these
    /// members can stand behind it.
    /// </summary>
    public interface IDownloader : IDisposable
    {
        [System.Security.Permissions.HostProtection(System.Security.Permissions.SecurityAction.LinkDemand, ExternalThreading = true)]
        void DownloadFile(Uri address, string fileName);

        [System.Security.Permissions.HostProtection(System.Security.Permissions.SecurityAction.LinkDemand, ExternalThreading = true)]
        void DownloadFileAsync(Uri address, string fileName);

        void CancelAsync();

        event System.Net.DownloadProgressChangedEventHandler DownloadProgressChanged;

        event System.ComponentModel.AsyncCompletedEventHandler DownloadFileCompleted;

        System.Net.ICredentials Credentials
        {
            get;
            set;
        }

        System.Net.IWebProxy Proxy
        {
            get;
            set;
        }

        string BaseAddress
        {
            get;
            set;
        }

        bool IsBusy
        {
            get;
        }
    }

    public class Downloader : System.Net.WebClient, IDownloader
    {
        public Downloader()
            : base()
        {
            // Uses the logged-on user's credentials for servers that ask for authentication. Proxy
            // can be null when no proxy is set up, hence the check before giving it network
            // credentials.
            Credentials = CredentialCache.DefaultCredentials;
            if (Proxy != null)
            {
                Proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
            }
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest retVal = base.GetWebRequest(address);
            // Only the http scheme gets the extra settings, and the cast holds because an http URI
            // yields an HttpWebRequest; requests for other schemes are returned as the base
            // created them. A new CookieContainer is made per request, so cookies set by one
            // response are not sent with the next download.
            if (Uri.UriSchemeHttp == address.Scheme)
            {
                ((HttpWebRequest)retVal).UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)";
                ((HttpWebRequest)retVal).CookieContainer = new CookieContainer();
            }

            return retVal;
        }

        #region IDownloader Members

        /// <summary>
        /// From here on the explicit members only call the inherited WebClient members.
        /// DownloadFile blocks until the file is written, while DownloadFileAsync returns at once
        /// and reports through the events below.
        /// </summary>
        void IDownloader.DownloadFile(Uri address, string fileName)
        {
            DownloadFile(address, fileName);
        }

        void IDownloader.DownloadFileAsync(Uri address, string fileName)
        {
            DownloadFileAsync(address, fileName);
        }

        void IDownloader.CancelAsync()
        {
            CancelAsync();
        }

        /// <summary>
        /// Handlers added through the interface are attached to WebClient's own event, so they fire
        /// during DownloadFileAsync, and removing them through either route detaches them.
        /// </summary>
        event System.Net.DownloadProgressChangedEventHandler IDownloader.DownloadProgressChanged
        {
            add
            {
                DownloadProgressChanged += value;
            }
            remove
            {
                DownloadProgressChanged -= value;
            }
        }

        event System.ComponentModel.AsyncCompletedEventHandler 
            IDownloader.DownloadFileCompleted
        {
            add
            {
                DownloadFileCompleted += value;
            }
            remove
            {
                DownloadFileCompleted -= value;
            }
        }

        System.Net.ICredentials IDownloader.Credentials
        {
            get
            {
                return Credentials;
            }
            set
            {
                Credentials = value;
            }
        }

        System.Net.IWebProxy IDownloader.Proxy
        {
            get
            {
                return Proxy;
            }
            set
            {
                Proxy = value;
            }
        }

        string IDownloader.BaseAddress
        {
            get
            {
                return BaseAddress;
            }
            set
            {
                BaseAddress = value;
            }
        }

        bool IDownloader.IsBusy
        {
            get
            {
                return IsBusy;
            }
        }

        #endregion
    }
}

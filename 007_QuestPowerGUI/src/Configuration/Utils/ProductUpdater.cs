/*
 * Checks for a newer product version. CheckForUpdate reads the manifest address from the settings'
 * version item, downloads the manifest with the injected IDownloader, parses it as an XML
 * configuration, and returns its version and update URL as an UpdateInfo. Dispose nulls both
 * references, so CheckForUpdate cannot run afterwards.
 */
using System;
using Quest.PowerGUI.Configuration.XML;
using Quest.PowerGUI.Engine.Shared;

namespace Quest.PowerGUI.Configuration.Utils
{
    public class ProductUpdater : IDisposable
    {
        #region Class Members

        private IDownloader m_Downloader;
        private Quest.PowerGUI.SettingsManager m_Settings;

        #endregion

        #region Constructor/Deconstructor

        public ProductUpdater(SettingsManager settings, 
            IDownloader downloader)
        {
            m_Settings = settings;
            m_Downloader = downloader;
        }

        ~ProductUpdater()
        {
            Dispose(false);
        }

        #endregion

        #region Public Methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public UpdateInfo CheckForUpdate()
        {
            // Popolate an XMLConfiguration object with the contents of the 
            // manifest file stored on the product website.
            IContainer version  = (IContainer)Settings[SettingsManager.ID_VERSION];

            // The version item's first child holds the manifest URL. The synchronous download
            // overwrites the local UPDATE_MANIFEST file, which is then parsed; a relative or
            // missing URL throws here.
            this.Downloader.DownloadFile(new Uri((string)version.Items[0].Value), SettingsManager.UPDATE_MANIFEST);
            XMLConfiguration cfg
                = XMLSettingsManager.LoadConfiguration(SettingsManager.UPDATE_MANIFEST, null);

            // Create and populate the UpdateInfo object
            IContainer verInfo
                = (IContainer)XMLSettingsManager.GetItem(SettingsManager.ID_VERSION, cfg);
            UpdateInfo retVal = new UpdateInfo();
            retVal.ProductVersion = new Version((string)verInfo.Value);
            retVal.UpdateUrl = (string)verInfo.Items[0].Value;

            return retVal;
        }

        #endregion

        #region Protected Methods

        protected virtual void Dispose(bool dispose)
        {
            if (dispose)
            {
                m_Settings = null;
                // A still-running async download is cancelled before the downloader reference is
                // dropped.
                if (m_Downloader != null && m_Downloader.IsBusy) {
                    m_Downloader.CancelAsync();
                }
                m_Downloader = null;
            }
        }

        #endregion

        #region Private Properties

        private Quest.PowerGUI.SettingsManager Settings
        {
            get
            {
                return m_Settings;
            }
        }

        private IDownloader Downloader
        {
            get
            {
                return m_Downloader;
            }
        }

        #endregion
    }
}

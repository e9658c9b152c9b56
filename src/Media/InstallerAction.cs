/*
 * Holds which setup action to run and for which media version, as a plain pair of settable
 * properties.
 */
using Siemens.SQLStarter.Inventory;

namespace Siemens.SQLStarter.Media
{
    public class InstallerAction
    {
        #region Public Method

        /// <summary>
        /// Leaves both fields at the value 0 of their enum types until the properties are set.
        /// </summary>
        public InstallerAction()
        {
        }

        public InstallerAction(ActionType sqlActionType, SqlMediaVersionEdition.Version version)
        {
            m_SqlActionType = sqlActionType;
            m_version = version;
        }

        #endregion

        #region Properties

        public SqlMediaVersionEdition.Version Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        public ActionType SqlActionType
        {
            get { return m_SqlActionType; }
            set { m_SqlActionType = value; }
        }

        #endregion

        #region Private variable

        private SqlMediaVersionEdition.Version m_version;
        private ActionType m_SqlActionType;

        #endregion
    }
}

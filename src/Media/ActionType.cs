namespace Siemens.SQLStarter.Media
{
    /// <summary>
    /// Representing the Action to be performed
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// Uninstall
        /// </summary>
        Uninstall = 1,

        /// <summary>
        /// Installation
        /// </summary>
        Install,

        /// <summary>
        /// Min version On Same Edition
        /// used in that installation want to update version in same edition
        /// ex: sql 2005 sp2 updates to 2008.
        /// </summary>
        VersionUpgrade,

        /// <summary>
        ///  Not Latest Version In Other Edition
        ///used in that installation want to different edition in latest version
        ///ex: sql 2005 Express sp3 updates to 2008 Standard.
        /// </summary>
        EditionUpgrade,

        /// <summary>
        /// Servicepack Update
        /// </summary>
        ServicePackUpdate,

        /// <summary>
        /// Roling Mode that patches and add features to instance.
        /// </summary>
        AddingFeature,

        /// <summary>
        /// added to install the hotfix
        /// </summary>
        HotFixInstall,

        /// <summary>
        /// Repair Installation
        /// </summary>
        Repair,

        /// <summary>
        /// Quit the Setup
        /// </summary>
        Quit,

        /// <summary>
        /// Configuration run (TYPE=configuration)
        /// </summary>
        Configure = 1002
    }
}

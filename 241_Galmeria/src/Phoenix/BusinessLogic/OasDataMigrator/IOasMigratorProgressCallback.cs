using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.OasDataMigrator
{
    /// <summary>
    /// This callback interface can be used by modules using the Common.OasDataMigrator.dll.
    /// If you want to receive notification about migration progress your module has to implement
    /// this interface.
    /// </summary>
    [ServiceContract]
    public interface IOasMigratorProgressCallback
    {
        /// <summary>
        /// Migration has been started.
        /// </summary>
        /// <param name="sender">Instance from which the notification originiates.</param>
        /// <param name="migrationInfo">Info object containing information about the migration.</param>
        [OperationContract(IsOneWay = true)]
        void MigrationStarted(IOasDataMigrator sender, OasMigratorInfo migrationInfo);

        /// <summary>
        /// Migration has been sucessfully finished.
        /// </summary>
        /// <param name="sender">Instance from which the notification originiates.</param>
        /// <param name="migrationInfo">Info object containing information about the migration.</param>
        [OperationContract(IsOneWay = true)]
        void MigrationFinished(IOasDataMigrator sender, OasMigratorInfo migrationInfo);

        /// <summary>
        /// Progress of current migration has been updated.
        /// </summary>
        /// <param name="sender">Instance from which the notification originiates.</param>
        /// <param name="migrationInfo">Info object containing information about the migration.</param>
        [OperationContract(IsOneWay = true)]
        void MigrationProgress(IOasDataMigrator sender, OasMigratorInfo migrationInfo);

        /// <summary>
        /// Migration was aborted.
        /// </summary>
        /// <param name="sender">Instance from which the notification originiates.</param>
        /// <param name="migrationInfo">Info object containing information about the migration.</param>
        [OperationContract(IsOneWay = true)]
        void MigrationAborted(IOasDataMigrator sender, OasMigratorInfo migrationInfo);
    }
}

// Stand-in for the ACT! SDK's database object, which can't be had here: only the lock event that
// the plug-in subscribes to. The stand-in never locks the database, so it never raises it.
namespace Act.Framework.Database
{
	public delegate void DatabaseLockHandler(object sender, DatabaseLockInformation databaseLockInformation);

	public class DatabaseLockInformation
	{
	}

	public class DatabaseManager
	{
		// Never raised: the stand-in has no locks.
#pragma warning disable 67
		public event DatabaseLockHandler BeforeDatabaseLock;
#pragma warning restore 67
	}
}

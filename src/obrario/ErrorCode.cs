/*
 * Error codes grouped as common, downloader and vending, numbered 0 (kNoError) through 9.
 */
namespace obrario
{
	public enum ErrorCode
	{
		//common
		kNoError, kUninitialized,

		//downloader
		kTargetNotReachable, kCannotStartDownload, kAliasAlreadyExists,
		kDownloadActive, kIdDoesNotExist,

		//vending
		kFullGameUnlocked, kNoAvailableProduct, kAlreadyDisplayed
	}
}

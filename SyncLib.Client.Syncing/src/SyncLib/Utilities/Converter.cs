/*
 * Turns a messaging ResponseCode into the SyncError used to report why a file could not be staged.
 * Each known failure code has its own error, so callers can show a specific reason; the mapping
 * has no side effects.
 */
using Messaging.Enum;
using Problems.Sync;

namespace SyncLib.Utilities
{
    public static class Converter
    {
        public static SyncError ConvertResponseCodeToSyncError( ResponseCode pResponseCode )
        {
            switch( pResponseCode )
            {
                case ResponseCode.FileTooBig:
                    return SyncError.CANNOT_STAGE_FILE_EXCEEDS_CONFIGURED_MAX_SYNC_FILE_SIZE;

                case ResponseCode.DestinationFull:
                    return SyncError.CANNOT_STAGE_FILE_OUT_OF_SPACE_ON_DESTINATION;

                case ResponseCode.FileLocked:
                    return SyncError.CANNOT_STAGE_FILE_LOCKED_ON_CLIENT;

                case ResponseCode.NoSuchFile:
                    return SyncError.CANNOT_STAGE_FILE_DOESNT_EXIST;

                case ResponseCode.NotKnownRootStage:
                    return SyncError.CANNOT_STAGE_FILE_NO_SUCH_ROOT_NODE;

                case ResponseCode.NotAvailableStage:
                    return SyncError.CANNOT_STAGE_FILE_NOT_AVAILABLE_ON_SERVER;

                case ResponseCode.NotAFile:
                    return SyncError.CANNOT_STAGE_FILE_WRONG_FILE_TYPE;

                case ResponseCode.NoFilename:
                    return SyncError.CANNOT_STAGE_FILE_NO_FILENAME;

                case ResponseCode.AccessDenied:
                    return SyncError.CANNOT_STAGE_FILE_ACCESS_DENIED;

                case ResponseCode.PathTooLong:
                    return SyncError.CANNOT_STAGE_FILE_PATH_TOO_LONG;

                // Every code not matched above falls back here, so the method always returns a
                // staging error, even for a code that does not describe a failure.
                default:
                    return SyncError.CANNOT_STAGE_FILE_GENERAL_FAILURE;
            }
        }
    }
}

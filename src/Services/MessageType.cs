/*
 * Three message kinds as plain enum values: information, success and error.
 */
namespace ApplicationManager.Services
{
    enum MessageType
    {
        Info,
        Success,
        Error
    }
}

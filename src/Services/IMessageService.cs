using Prism.Events;

namespace PrinoTra.Services
{
    /// <summary>
    /// Supports to show alert messages to the user
    /// </summary>
    public interface IMessageService
    {
        /// <summary>
        /// send message to user (long shown message)
        /// </summary>
        /// <param name="message">message to show</param>
        void LongAlert(string message);

        /// <summary>
        /// send message to user (short shown message)
        /// </summary>
        /// <param name="message">message to show</param>
        void ShortAlert(string message);
    }
}

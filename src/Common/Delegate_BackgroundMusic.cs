/*
 * Each class is a static single-value channel: assigning Send stores the value and at once raises
 * Get with it, letting one part of the UI push a model or string to every subscribed handler while
 * the last value stays readable through Send.
 */
using PeltaVio.Models;

namespace PeltaVio.Common
{
    /// <summary>
    /// Carries a BackgroundMusicModel; the other classes here repeat this shape for other payload
    /// types, each with its own storage and event.
    /// </summary>
    public class Delegate_BackgroundMusic
    {
        public delegate void PropertyChangedEventHandler(BackgroundMusicModel e);
        /// <summary>
        /// Static, so there is one slot per class for the whole process, holding the last value
        /// sent until the next assignment.
        /// </summary>
        private static BackgroundMusicModel templateContent;
        /// <summary>
        /// A static event keeps each subscribed handler's target object alive until it
        /// unsubscribes.
        /// </summary>
        public static event PropertyChangedEventHandler Get;

        public static BackgroundMusicModel Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                // Handlers run synchronously on the setter's thread before the assignment returns,
                // and fire even when the same value is sent again; with no subscribers the value
                // is only stored.
                Get?.Invoke(templateContent);
            }
        }
    }

    /// <summary>
    /// Same payload type as Delegate_BackgroundMusic but a separate slot and event, so a value sent
    /// here reaches only this class's subscribers.
    /// </summary>
    public class Delegate_BackgroundMusic_
    {
        public delegate void PropertyChangedEventHandler(BackgroundMusicModel e);
        private static BackgroundMusicModel templateContent;
        public static event PropertyChangedEventHandler Get;

        public static BackgroundMusicModel Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
        }
    }

    /// <summary>
    /// String payload; assigning null stores null and raises Get with null, so handlers receive
    /// whatever is assigned.
    /// </summary>
    public class Delegate_BgmPlayStopped
    {
        public delegate void PropertyChangedEventHandler(string e);
        private static string templateContent;
        public static event PropertyChangedEventHandler Get;

        public static string Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
        }
    }

    public class Delegate_DubbingAnchor
    {
        public delegate void PropertyChangedEventHandler(DubbingAnchorModel e);
        private static DubbingAnchorModel templateContent;
        public static event PropertyChangedEventHandler Get;
        public static DubbingAnchorModel Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
        }
    }

    public class Delegate_DubbingAnchorSample
    {
        public delegate void PropertyChangedEventHandler(DubbingAnchorSampleModel e);
        private static DubbingAnchorSampleModel templateContent;
        public static event PropertyChangedEventHandler Get;

        public static DubbingAnchorSampleModel Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
        }
    }

    public class Delegate_PlayStopped
    {
        public delegate void PropertyChangedEventHandler(string e);
        private static string templateContent;
        public static event PropertyChangedEventHandler Get;

        public static string Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
        }
    }

    public class Delegate_Text
    {
        public delegate void PropertyChangedEventHandler(string e);
        private static string templateContent;
        public static event PropertyChangedEventHandler Get;

        public static string Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
        }
    }

    /// <summary>
    /// Carries a TransferData; as with the others, a handler that throws stops the remaining
    /// handlers and the exception surfaces at the assignment to Send.
    /// </summary>
    public class Delegate_TransferData
    {
        public delegate void PropertyChangedEventHandler(TransferData e);
        private static TransferData templateContent;
        public static event PropertyChangedEventHandler Get;

        public static TransferData Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
        }
    }

    public class Delegate_WorksPlayStopped
    {
        public delegate void PropertyChangedEventHandler(string e);
        private static string templateContent;
        public static event PropertyChangedEventHandler Get;

        public static string Send
        {
            get { return templateContent; }
            set
            {
                templateContent = value;
                Get?.Invoke(templateContent);
            }
        }
    }
}

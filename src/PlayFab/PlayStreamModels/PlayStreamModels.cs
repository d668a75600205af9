using System;
using PlayFab;
using PlayFab.Json;
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    /// <summary>
    /// PlayFab data model for a profile statistic
    /// </summary>
    [Serializable]
    public class PlayerStatistic
    {
        /// <summary>
        /// These are auto-properties, so Unity's field-based serializer ignores them even though
        /// the class is marked Serializable.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// number of times the statistic has changed since it was first created
        /// </summary>
        public int StatisticVersion { get; set; }
        /// <summary>
        /// current statistic value
        /// </summary>
        public int StatisticValue { get; set; }
        /// <summary>
        /// unique name of the statistic
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// PlayStream defines a history of event executions and their output, and is used to provide HTTP secured server-to-server like experiences wtihin a game client.
    /// </summary>
    [Serializable]
    public class PlayStreamEventHistory
    {
        public string ParentTriggerId { get; set; }
        public string ParentEventId { get; set; }
        public bool TriggeredEvents { get; set; }
    }
}

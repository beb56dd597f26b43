/*
 * Schedules a titled notification after a delay and returns its Guid, which CancelNotifications
 * accepts in bulk.
 */
using System;
using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface INotificationService
    {
        Guid ScheduleNotification(string notificationTitle, string notificationMessage, TimeSpan delay);
        void CancelNotifications(IEnumerable<Guid> notifications);
    }
}

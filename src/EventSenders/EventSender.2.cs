/*
 * Turns user and group notifications and group membership changes into queued background jobs that
 * call UserHubManager. Each public method returns once the job is enqueued. The hub call, and for
 * events the conversion to bytes through ApiEventServer, run later when the helper executes the
 * job. Each job is labelled with an operation name and a description holding the ids.
 */
using Sellerix.BackgroundTask.Interfaces;
using Sellerix.Protocol.Http.RequestAndResponse;
using Sellerix.Protocol.RequestAndResponse;
using Sellerix.SignalR.Integration.Helpers;
using Sellerix.SignalR.Integration.Hubs.Managers;
using Sellerix.SignalR.Interfaces;
using Sellerix.Types.Interfaces;
using System.Threading;

namespace Sellerix.SignalR.Integration.EventSenders
{
    public class EventSender : IEventSender
    {
        private readonly ApiEventServer _apiEventServer;
        private readonly UserHubManager _userHubManager;
        private readonly IBackgroundTaskHelper _backgroundTaskHelper;
        public EventSender(ApiEventServer apiEventServer, UserHubManager userHubManager, IBackgroundTaskHelper backgroundTaskHelper)
        {
            _apiEventServer = apiEventServer;
            _userHubManager = userHubManager;
            _backgroundTaskHelper = backgroundTaskHelper;
        }
        /// <summary>
        /// The job uses the caller's cancellationToken captured in the closure, not the token the
        /// background helper passes in. eventData must not be null, because its runtime type name
        /// is read when the job is enqueued.
        /// </summary>
        public void SendUserEvent<TEventData>(long userId, TEventData eventData, CancellationToken cancellationToken, IBaseDTO changePropertiesDto = null) where TEventData : IBaseResponse
        {
            _backgroundTaskHelper.Enqueue(_ => _userHubManager.SendUserEventAsync(userId, EventToBytes(eventData, changePropertiesDto), cancellationToken), "SendUserEvent_" + eventData.GetType().Name, $"UserId:{userId}");
        }
        /// <summary>
        /// Group jobs are cancelled through the token the helper supplies to the job.
        /// </summary>
        public void SendGroupEvent<TEventData>(int groupId, TEventData eventData, IBaseDTO changePropertiesDto = null) where TEventData : IBaseResponse
        {
            _backgroundTaskHelper.Enqueue(clt =>  _userHubManager.SendGroupEventAsync(groupId, EventToBytes(eventData, changePropertiesDto), clt), "SendGroupEvent_" + eventData.GetType().Name, $"GroupId:{groupId}");
        }
        public void JoinGroup(long userId, int groupId)
        {
            _backgroundTaskHelper.Enqueue(clt => _userHubManager.JoinGroupAsync(userId, groupId, clt), "JoinGroup", $"UserId:{userId} GroupId:{groupId}");
        }
        public void LeaveGroup(long userId, int groupId)
        {
            _backgroundTaskHelper.Enqueue(clt => _userHubManager.TryLeaveGroupAsync(userId, groupId, clt), "LeaveGroup", $"UserId:{userId} GroupId:{groupId}");
        }
        /// <summary>
        /// ApiEventServer builds the event object from the response and the optional
        /// change-properties DTO. The event is then serialized by its runtime type, so members of a
        /// derived event type are included.
        /// </summary>
        private byte[] EventToBytes<TEventData>(TEventData eventData, IBaseDTO changePropertiesDto) where TEventData : IBaseResponse
        {
            var @event = _apiEventServer.ProcessResponse(eventData, changePropertiesDto);
            return Protocol.Serializer.Serialize(@event, @event.GetType());
        }
    }
}

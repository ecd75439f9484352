namespace Veldalin.Vdc.Navisworks.CommentsService {
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel.Channels;
    using Veldalin.Vdc.Utilities.VeldalinApiObjects;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [DebuggerStepThroughAttribute()]
    public class CommentsServiceClient : DuplexClientBase<ICommentsService>, ICommentsService {

        public CommentsServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }

        public CommentsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }

        public CommentsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public CommentsServiceClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }

        public CommentsServiceClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }

        public void DeleteComment(long companyId, long projectId, long commentId, string topicType, long topicId) {
            base.Channel.DeleteComment(companyId, projectId, commentId, topicType, topicId);
        }

        public System.Threading.Tasks.Task DeleteCommentAsync(long companyId, long projectId, long commentId, string topicType, long topicId) {
            return base.Channel.DeleteCommentAsync(companyId, projectId, commentId, topicType, topicId);
        }

        public void PatchComment(long companyId, long projectId, VeldalinComment comment, string topicType, long topicId) {
            base.Channel.PatchComment(companyId, projectId, comment, topicType, topicId);
        }

        public System.Threading.Tasks.Task PatchCommentAsync(long companyId, long projectId, VeldalinComment comment, string topicType, long topicId) {
            return base.Channel.PatchCommentAsync(companyId, projectId, comment, topicType, topicId);
        }

        public void PostComment(long companyId, long projectId, VeldalinComment comment, string topicType, long topicId) {
            base.Channel.PostComment(companyId, projectId, comment, topicType, topicId);
        }

        public System.Threading.Tasks.Task PostCommentAsync(long companyId, long projectId, VeldalinComment comment, string topicType, long topicId) {
            return base.Channel.PostCommentAsync(companyId, projectId, comment, topicType, topicId);
        }

        public void GetMentionableUsers(long companyId, long projectId, string topicType) {
            base.Channel.GetMentionableUsers(companyId, projectId, topicType);
        }

        public System.Threading.Tasks.Task GetMentionableUsersAsync(long companyId, long projectId, string topicType) {
            return base.Channel.GetMentionableUsersAsync(companyId, projectId, topicType);
        }
    }
}

namespace Veldalin.Vdc.Navisworks.CommentsService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CommentsService.ICommentsService", CallbackContract=typeof(Veldalin.Vdc.Navisworks.CommentsService.ICommentsServiceCallback))]
    public interface ICommentsService {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICommentsService/DeleteComment")]
        void DeleteComment(long companyId, long projectId, long commentId, string topicType, long topicId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICommentsService/DeleteComment")]
        System.Threading.Tasks.Task DeleteCommentAsync(long companyId, long projectId, long commentId, string topicType, long topicId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICommentsService/PatchComment")]
        void PatchComment(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinComment comment, string topicType, long topicId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICommentsService/PatchComment")]
        System.Threading.Tasks.Task PatchCommentAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinComment comment, string topicType, long topicId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICommentsService/PostComment")]
        void PostComment(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinComment comment, string topicType, long topicId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICommentsService/PostComment")]
        System.Threading.Tasks.Task PostCommentAsync(long companyId, long projectId, Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinComment comment, string topicType, long topicId);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICommentsService/GetMentionableUsers")]
        void GetMentionableUsers(long companyId, long projectId, string topicType);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICommentsService/GetMentionableUsers")]
        System.Threading.Tasks.Task GetMentionableUsersAsync(long companyId, long projectId, string topicType);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ICommentsServiceCallback {

        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICommentsService/OnDeleteComment")]
        void OnDeleteComment(long commentId, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICommentsService/OnPatchComment")]
        void OnPatchComment(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinComment comment, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICommentsService/OnPostComment")]
        void OnPostComment(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinComment comment, bool success);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://tempuri.org/ICommentsService/OnGetMentionableUsers")]
        void OnGetMentionableUsers(Veldalin.Vdc.Utilities.VeldalinApiObjects.VeldalinUser[] users, bool success);
    }
}

/*
 * Builds WCF clients that talk over named pipes to services on the local machine, with one factory
 * method per service area. Each method pairs a fixed net.pipe address with a fresh binding from
 * CreateBinding. Clients for duplex contracts also get an InstanceContext wrapping the caller's
 * callback object, so the service can call back into it. The caller owns the returned client and
 * opens, uses and closes it. EnsureClose shuts a client down, falling back to Abort when Close
 * throws, and its dictionary overload also drops the entry from a keyed set of clients.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Veldalin.Vdc.Navisworks.AnalyticsService;
using Veldalin.Vdc.Navisworks.BimFileExtractionsService;
using Veldalin.Vdc.Navisworks.BimFilesService;
using Veldalin.Vdc.Navisworks.BimFileUploadsService;
using Veldalin.Vdc.Navisworks.BimLevelsService;
using Veldalin.Vdc.Navisworks.BimModelRevisionPlansService;
using Veldalin.Vdc.Navisworks.BimModelRevisionsService;
using Veldalin.Vdc.Navisworks.BimModelsService;
using Veldalin.Vdc.Navisworks.BimPlansService;
using Veldalin.Vdc.Navisworks.BimViewFoldersService;
using Veldalin.Vdc.Navisworks.BimViewpointsService;
using Veldalin.Vdc.Navisworks.CommentsService;
using Veldalin.Vdc.Navisworks.CompaniesService;
using Veldalin.Vdc.Navisworks.ConfigurableFieldSetsService;
using Veldalin.Vdc.Navisworks.CoordinationIssueActivitiesService;
using Veldalin.Vdc.Navisworks.CoordinationIssuesService;
using Veldalin.Vdc.Navisworks.DrawingsService;
using Veldalin.Vdc.Navisworks.EventsService;
using Veldalin.Vdc.Navisworks.LaunchDarklyService;
using Veldalin.Vdc.Navisworks.LocationsService;
using Veldalin.Vdc.Navisworks.LogService;
using Veldalin.Vdc.Navisworks.ObservationService;
using Veldalin.Vdc.Navisworks.OAuthService;
using Veldalin.Vdc.Navisworks.PermissionsService;
using Veldalin.Vdc.Navisworks.ProjectsService;
using Veldalin.Vdc.Navisworks.RfiService;
using Veldalin.Vdc.Navisworks.S3Service;
using Veldalin.Vdc.Navisworks.UserService;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    /// <summary>
    /// Holds no fields, so calls don't affect one another; two calls for the same service give two
    /// separate clients, each with its own channel.
    /// </summary>
    public static class PipeFactory
    {
        /// <summary>
        /// Clients for contracts without a callback take only the binding and address. The client
        /// is created unopened, so the channel to the endpoint is first set up on Open or on the
        /// first call, and a missing listener shows up there rather than here.
        /// </summary>
        public static AnalyticsServiceClient CreateAnalyticsPipe() {
            // Every address uses the net.pipe scheme on localhost, the scheme NetNamedPipeBinding
            // works with, so these clients reach only services running on the same machine.
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/analytics");
            return new AnalyticsServiceClient(CreateBinding(), new EndpointAddress(endpointAddress));
        }

        /// <summary>
        /// Duplex client: the callback object is wrapped in an InstanceContext, and messages the
        /// service sends back over this channel are dispatched to that object's
        /// IOAuthServiceCallback methods while the channel is open.
        /// </summary>
        public static OAuthServiceClient CreateOAuthPipe(IOAuthServiceCallback callback) {
            var binding = CreateBinding();
            // The OAuth, S3 and log endpoints sit under infrastructure/, while all other areas sit
            // under veldalin/. The path must match what the companion service listens on, or
            // opening the channel fails after the open timeout.
            var endpointAddress = new Uri("net.pipe://localhost/infrastructure/oauth");
            return new OAuthServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        /// <summary>
        /// Follows the same duplex pattern as OAuth, under the infrastructure/ prefix.
        /// </summary>
        public static S3ServiceClient CreateS3Pipe(IS3ServiceCallback callback) {
            var binding = CreateBinding();
            var endpointAddress = new Uri("net.pipe://localhost/infrastructure/s3");
            var pipe = new S3ServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
            
            return pipe;
        }

        /// <summary>
        /// The view folder, viewpoint and coordination issue clients are duplex with paths under
        /// veldalin/. Here the address is built before the binding, which has no effect because the
        /// two are independent.
        /// </summary>
        public static BimViewFoldersServiceClient CreateBimViewFoldersPipe(IBimViewFoldersServiceCallback callback) {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/bim_view_folders");
            var binding = CreateBinding();
            return new BimViewFoldersServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        public static BimViewpointsServiceClient CreateBimViewpointsPipe(IBimViewpointsServiceCallback callback) {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/bim_viewpoints");
            var binding = CreateBinding();
            return new BimViewpointsServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        public static CoordinationIssuesServiceClient CreateCoordinationIssuesPipe(ICoordinationIssuesServiceCallback callback) {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/coordination_issues");
            var binding = CreateBinding();
            return new CoordinationIssuesServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        /// <summary>
        /// No callback contract here, so the client is built without an InstanceContext, as with
        /// analytics.
        /// </summary>
        public static BimFileExtractionsServiceClient CreateBimFileExtractionsPipe() {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/bim_file_extractions");
            return new BimFileExtractionsServiceClient(CreateBinding(), new EndpointAddress(endpointAddress));
        }

        /// <summary>
        /// Path segments are lower case with underscores, and each one must match the segment the
        /// service listens on.
        /// </summary>
        public static BimFilesServiceClient CreateBimFilePipe(IBimFilesServiceCallback callback) {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/bim_files");
            var binding = CreateBinding();
            return new BimFilesServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        public static BimFileUploadsServiceClient CreateBimFileUploadsPipe() {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/bim_file_uploads");
            return new BimFileUploadsServiceClient(CreateBinding(), new EndpointAddress(endpointAddress));
        }

        public static BimLevelsServiceClient CreateBimLevelPipe(IBimLevelsServiceCallback callback) {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/bim_levels");
            var binding = CreateBinding();
            return new BimLevelsServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        public static BimPlansServiceClient CreateBimPlanPipe(IBimPlansServiceCallback callback) {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/bim_plans");
            var binding = CreateBinding();
            return new BimPlansServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        public static BimModelsServiceClient CreateBimModelPipe(IBimModelsServiceCallback callback) {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/bim_models");
            var binding = CreateBinding();
            return new BimModelsServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        public static BimModelRevisionPlansServiceClient CreateBimModelRevisionPlansPipe(IBimModelRevisionPlansServiceCallback callback) {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/bim_model_revision_plans");
            var binding = CreateBinding();
            return new BimModelRevisionPlansServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        public static BimModelRevisionsServiceClient CreateBimModelRevisionsPipe() {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/bim_model_revisions");
            return new BimModelRevisionsServiceClient(CreateBinding(), new EndpointAddress(endpointAddress));
        }

        public static DrawingsServiceClient CreateDrawingsPipe(IDrawingsServiceCallback callback) {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/drawings");
            var binding = CreateBinding();
            return new DrawingsServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        public static EventsServiceClient CreateEventsPipe(IEventsServiceCallback callback) {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/events");
            var binding = CreateBinding();
            return new EventsServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        public static CommentsServiceClient CreateCommentsPipe(ICommentsServiceCallback callback) {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/comments");
            var binding = CreateBinding();
            return new CommentsServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        /// <summary>
        /// The client type here is CompanyServiceClient, taking an ICompanyServiceCallback, while
        /// the address segment is companies.
        /// </summary>
        public static CompanyServiceClient CreateCompaniesPipe(ICompanyServiceCallback callback) {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/companies");
            var binding = CreateBinding();
            return new CompanyServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        public static ConfigurableFieldSetsServiceClient CreateConfigurableFieldSetsPipe() {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/configurable_field_sets");
            return new ConfigurableFieldSetsServiceClient(CreateBinding(), new EndpointAddress(endpointAddress));
        }

        public static CoordinationIssuesActivitiesServiceClient CreateCoordinationIssueActivitiesPipe(ICoordinationIssuesActivitiesServiceCallback callback) {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/coordination_issue_activities");
            var binding = CreateBinding();
            return new CoordinationIssuesActivitiesServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        public static ProjectServiceClient CreateProjectsPipe(IProjectServiceCallback callback) {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/projects");
            var binding = CreateBinding();
            return new ProjectServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        /// <summary>
        /// Built without a callback, in the same way as the analytics and extraction clients.
        /// </summary>
        public static LaunchDarklyServiceClient CreateLaunchDarklyPipe() {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/launch_darkly");
            return new LaunchDarklyServiceClient(CreateBinding(), new EndpointAddress(endpointAddress));
        }

        public static LocationsServiceClient CreateLocationsPipe(ILocationsServiceCallback callback) {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/locations");
            var binding = CreateBinding();
            return new LocationsServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        public static ObservationServiceClient CreateObservationsPipe() {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/observations");
            return new ObservationServiceClient(CreateBinding(), new EndpointAddress(endpointAddress));
        }

        public static PermissionsServiceClient CreatePermissionsPipe() {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/permissions");
            return new PermissionsServiceClient(CreateBinding(), new EndpointAddress(endpointAddress));
        }

        public static RfiServiceClient CreateRfiPipe(IRfiServiceCallback callback) {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/rfis");
            var binding = CreateBinding();
            return new RfiServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        public static UserServiceClient CreateUserPipe(IUserServiceCallback callback) {
            var endpointAddress = new Uri("net.pipe://localhost/veldalin/user");
            var binding = CreateBinding();
            return new UserServiceClient(new InstanceContext(callback), binding, new EndpointAddress(endpointAddress));
        }

        /// <summary>
        /// Uses the infrastructure/ prefix like OAuth and S3 but, unlike them, needs no callback.
        /// </summary>
        public static LogServiceClient CreateLogPipe() {
            var binding = CreateBinding();
            var endpointAddress = new Uri("net.pipe://localhost/infrastructure/log");
            return new LogServiceClient(binding, new EndpointAddress(endpointAddress));
        }
        
        /// <summary>
        /// The timeout is in seconds. Every caller in this class passes no arguments, so all
        /// clients get the defaults: a one minute timeout and int.MaxValue for message size.
        /// </summary>
        private static Binding CreateBinding(int timeout = 60, int maxReceivedMessageSize = int.MaxValue) {
            // TimeSpan(days, hours, minutes, seconds) with 60 gives one minute for opening the
            // channel and for each send. ReceiveTimeout at TimeSpan.MaxValue keeps an idle session
            // from being dropped while it waits for its next message. Both size limits take the
            // same value because buffered transfer, the binding's default, requires MaxBufferSize
            // to equal MaxReceivedMessageSize. With int.MaxValue a single message may be up to
            // about 2 GB.
            return new NetNamedPipeBinding {
                SendTimeout = new TimeSpan(0, 0, 0, timeout),
                OpenTimeout = new TimeSpan(0, 0, 0, timeout),
                ReceiveTimeout = TimeSpan.MaxValue,
                MaxReceivedMessageSize = maxReceivedMessageSize,
                MaxBufferSize = maxReceivedMessageSize
            };
        }
        
        /// <summary>
        /// Shuts a client down without throwing. Close tries a graceful shutdown and throws on a
        /// faulted channel or when it times out; in that case Abort tears the channel down at once.
        /// </summary>
        public static void EnsureClose(ICommunicationObject pipe)
        {
            // A null pipe, as when a factory call was never made or threw before assignment, is a
            // no-op.
            if (pipe == null) {
                return;
            }

            try {
                pipe.Close();
            }
            catch {
                // Any exception from Abort is swallowed too, so callers can use this in finally
                // blocks and cleanup paths without an exception from here replacing the one
                // already in flight.
                try { pipe.Abort(); } catch { }
            }
        }

        /// <summary>
        /// Closes and forgets the pipe kept under key in a mediator's clients. A key with no pipe, as when
        /// creating the pipe failed, is passed over.
        /// </summary>
        public static void EnsureClose<TKey, TPipe>(Dictionary<TKey, TPipe> clients, TKey key) where TPipe : ICommunicationObject
        {
            // Close runs only when the key is present, while Remove runs either way.
            // Dictionary.Remove on an absent key returns false instead of throwing, so calling
            // this twice for the same key is harmless.
            if (clients.TryGetValue(key, out var pipe))
            {
                EnsureClose(pipe);
            }
            clients.Remove(key);
        }
    }
}

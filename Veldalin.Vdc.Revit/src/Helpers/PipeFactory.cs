using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Veldalin.Vdc.Revit.AnalyticsService;
using Veldalin.Vdc.Revit.BimGridlinesService;
using Veldalin.Vdc.Revit.BimModelRevisionGridlinesService;
using Veldalin.Vdc.Revit.BimModelsService;
using Veldalin.Vdc.Revit.CompanyService;
using Veldalin.Vdc.Revit.LaunchDarklyService;
using Veldalin.Vdc.Revit.LocationsService;
using Veldalin.Vdc.Revit.LogService;
using Veldalin.Vdc.Revit.OAuthService;
using Veldalin.Vdc.Revit.PermissionsService;
using Veldalin.Vdc.Revit.ProjectService;
using Veldalin.Vdc.Revit.S3Service;
using Veldalin.Vdc.Revit.UserService;

namespace Veldalin.Vdc.Revit.Helpers
{
	public class PipeFactory
	{
		public static AnalyticsServiceClient CreateAnalyticsPipe()
		{
			var uri = new Uri("net.pipe://localhost/veldalin/analytics");

			return new AnalyticsServiceClient(CreateBinding(), new EndpointAddress(uri));
		}

		public static OAuthServiceClient CreateOAuthPipe(IOAuthServiceCallback callback)
		{
			var binding = CreateBinding();
			var uri = new Uri("net.pipe://localhost/infrastructure/oauth");

			// The InstanceContext carries the callback object that the duplex channel delivers the
			// service's replies to. Every duplex factory method here follows this pattern.
			return new OAuthServiceClient(new InstanceContext(callback), binding, new EndpointAddress(uri));
		}

		public static LogServiceClient CreateLogPipe()
		{
			var binding = CreateBinding();
			var uri = new Uri("net.pipe://localhost/infrastructure/log");

			return new LogServiceClient(binding, new EndpointAddress(uri));
		}

		public static S3ServiceClient CreateS3Pipe(IS3ServiceCallback callback)
		{
			var binding = CreateBinding();
			var uri = new Uri("net.pipe://localhost/infrastructure/s3");

			return new S3ServiceClient(new InstanceContext(callback), binding, new EndpointAddress(uri));
		}

		public static CompanyServiceClient CreateCompaniesPipe(ICompanyServiceCallback callback)
		{
			var uri = new Uri("net.pipe://localhost/veldalin/companies");
			var binding = CreateBinding();

			return new CompanyServiceClient(new InstanceContext(callback), binding, new EndpointAddress(uri));
		}

		public static ProjectServiceClient CreateProjectsPipe(IProjectServiceCallback callback)
		{
			var uri = new Uri("net.pipe://localhost/veldalin/projects");
			var binding = CreateBinding();

			return new ProjectServiceClient(new InstanceContext(callback), binding, new EndpointAddress(uri));
		}

		public static LaunchDarklyServiceClient CreateLaunchDarklyPipe()
		{
			var uri = new Uri("net.pipe://localhost/veldalin/launch_darkly");

			return new LaunchDarklyServiceClient(CreateBinding(), new EndpointAddress(uri));
		}

		public static LocationsServiceClient CreateLocationsPipe(ILocationsServiceCallback callback)
		{
			var uri = new Uri("net.pipe://localhost/veldalin/locations");
			var binding = CreateBinding();

			return new LocationsServiceClient(new InstanceContext(callback), binding, new EndpointAddress(uri));
		}

		public static PermissionsServiceClient CreatePermissionsPipe()
		{
			var uri = new Uri("net.pipe://localhost/veldalin/permissions");

			return new PermissionsServiceClient(CreateBinding(), new EndpointAddress(uri));
		}

		public static UserServiceClient CreateUserPipe(IUserServiceCallback callback)
		{
			var uri = new Uri("net.pipe://localhost/veldalin/user");
			var binding = CreateBinding();

			return new UserServiceClient(new InstanceContext(callback), binding, new EndpointAddress(uri));
		}

		public static BimModelsServiceClient CreateBimModelPipe(IBimModelsServiceCallback callback)
		{
			var uri = new Uri("net.pipe://localhost/veldalin/bim_models");
			var binding = CreateBinding();

			return new BimModelsServiceClient(new InstanceContext(callback), binding, new EndpointAddress(uri));
		}

		public static BimGridlinesServiceClient CreateBimGridlinesPipe(IBimGridlinesServiceCallback callback)
		{
			var uri = new Uri("net.pipe://localhost/veldalin/bim_gridlines");
			var binding = CreateBinding();

			return new BimGridlinesServiceClient(new InstanceContext(callback), binding, new EndpointAddress(uri));
		}

		public static BimModelRevisionGridlinesServiceClient CreateBimModelRevisionGridlinesPipe(
			IBimModelRevisionGridlinesServiceCallback callback)
		{
			var uri = new Uri("net.pipe://localhost/veldalin/bim_model_revision_gridlines");
			var binding = CreateBinding();

			return new BimModelRevisionGridlinesServiceClient(
				new InstanceContext(callback),
				binding,
				new EndpointAddress(uri));
		}

		/// <summary>
		/// timeout is in seconds: the default 30 gives 30 × TimeSpan.TicksPerSecond = 300,000,000
		/// ticks, which is 30 s for send and open. ReceiveTimeout at TimeSpan.MaxValue keeps the
		/// channel from being dropped while it sits idle between messages. MaxReceivedMessageSize
		/// at int.MaxValue lifts WCF's default limit of 65,536 bytes per received message.
		/// </summary>
		private static Binding CreateBinding(int timeout = 30, int maxReceivedMessageSize = int.MaxValue)
		{
			var binding = new NetNamedPipeBinding
			              {
				              SendTimeout = new TimeSpan(TimeSpan.TicksPerSecond * timeout),
				              OpenTimeout = new TimeSpan(TimeSpan.TicksPerSecond * timeout),
				              ReceiveTimeout = TimeSpan.MaxValue,
				              MaxReceivedMessageSize = maxReceivedMessageSize
			              };

			return binding;
		}

		/// <summary>
		/// A null pipe is skipped. Close can throw, for example on a faulted channel, and the
		/// fallback Abort then tears the channel down at once. Exceptions from Abort are swallowed
		/// too, so this method never throws.
		/// </summary>
		public static void EnsureClose(ICommunicationObject pipe)
		{
			if (pipe == null)
			{
				return;
			}

			try
			{
				pipe.Close();
			}
			catch
			{
				try { pipe.Abort(); } catch { }
			}
		}

		/// <summary>
		/// Closes and forgets the pipe kept under key in a mediator's clients. A key with no pipe, as when
		/// creating the pipe failed, is passed over.
		/// </summary>
		public static void EnsureClose<TKey, TPipe>(Dictionary<TKey, TPipe> clients, TKey key) where TPipe : ICommunicationObject
		{
			if (clients.TryGetValue(key, out var pipe))
			{
				EnsureClose(pipe);
			}
			// Remove runs whether or not a pipe was found, and it is a no-op for a missing key.
			// The entry is gone even when Close had to fall back to Abort.
			clients.Remove(key);
		}
	}
}

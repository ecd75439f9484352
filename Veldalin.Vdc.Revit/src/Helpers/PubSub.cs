/*
 * A process-wide publish/subscribe hub. One lazily created instance holds a public list of
 * subscribers. Publish walks that list, casts each subscriber to the interface matching the
 * Notification and calls it with the loose arguments a, b and c cast to the types that
 * notification needs. Subscribers that do not implement the interface are skipped. Any exception
 * is logged and rethrown, which stops delivery to the remaining subscribers.
 */
using System;
using System.Collections.Generic;
using Veldalin.Vdc.Revit.ViewModels;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Revit.Helpers
{
	public sealed class PubSub
	{
		/// <summary>
		/// Lazy&lt;T&gt; with its default thread-safe mode builds exactly one PubSub, even when
		/// several threads ask for Instance at once.
		/// </summary>
		private static readonly Lazy<PubSub> Lazy = new Lazy<PubSub>(() => new PubSub());

		/// <summary>
		/// Callers add and remove subscribers directly. Changing the list while Publish is
		/// enumerating it throws InvalidOperationException, which is logged and rethrown below.
		/// </summary>
		public readonly List<ISubscriber> Subscribers = new List<ISubscriber>();

		public static PubSub Instance => Lazy.Value;

		private PubSub() { }

		/// <summary>
		/// The meaning of a, b and c depends on n, and each is cast with no check. Value types must
		/// be boxed as exactly the expected type: (int)a on a boxed long throws
		/// InvalidCastException, and (bool)a on null throws NullReferenceException. Reference casts
		/// pass null through.
		/// </summary>
		public void Publish(Notification n, object a = null, object b = null, object c = null)
		{
			try
			{
				foreach (var s in Subscribers)
				{
					// The switch sits inside the loop, so with an empty subscriber list nothing is
					// cast or checked. An unknown value reaches the default case only when at
					// least one subscriber exists.
					switch (n)
					{
						case Notification.AddBuildingOrZone:
							(s as IAddBuildingOrZone)?.AddBuildingOrZone((string)a);
							break;
						case Notification.AddinButtonClicked:
							(s as IAddinButtonClicked)?.AddinButtonClicked((AddinButton)a);
							break;
						case Notification.DuplicatesAccepted:
							(s as IDuplicatesAccepted)?.DuplicatesAccepted();
							break;
						// Both counts must be boxed ints.
						case Notification.DuplicatesFound:
							(s as IDuplicatesFound)?.DuplicatesFound((int)a, (int)b);
							break;
						case Notification.LocationRetrieveFail:
							(s as ILocationRetrieveFail)?.LocationRetrieveFail();
							break;
						case Notification.LocationUploadFail:
							(s as ILocationUploadFail)?.LocationUploadFail();
							break;
						case Notification.LocationUploadProgress:
							(s as ILocationUploadProgress)?.LocationUploadProgress();
							break;
						case Notification.LocationUploadSuccess:
							(s as ILocationUploadSuccess)?.LocationUploadSuccess();
							break;
						case Notification.MessageAdd:
							(s as IMessageAdd)?.MessageAdd((FooterItemViewModel)a);
							break;
						case Notification.MessageRemove:
							(s as IMessageRemove)?.MessageRemove((FooterItemViewModel)a);
							break;
						case Notification.OnCheckTokenFileExists:
							(s as IOnCheckTokenFileExists)?.OnCheckTokenFileExists((bool)a);
							break;
						case Notification.OnDeleteBimModel:
							(s as IOnDeleteBimModel)?.OnDeleteBimModel((bool)a);
							break;
						case Notification.OnDeleteBimModelRevisionGridLine:
							(s as IOnDeleteBimModelRevisionGridline)?.OnDeleteBimModelRevisionGridline((long)a, (bool)b);
							break;
						case Notification.OnGetBimModels:
							(s as IOnGetBimModels)?.OnGetBimModels((BimModel[])a, (bool)b);
							break;
						case Notification.OnGetBimModelRevisionGridlines:
							(s as IOnGetBimModelRevisionGridlines)?.OnGetBimModelRevisionGridlines(
								(BimModelRevisionGridline[])a,
								(bool)b);
							break;
						case Notification.OnGetCompanies:
							(s as IOnGetCompanies)?.OnGetCompanies((VeldalinCompany[])a, (bool)b);
							break;
						case Notification.OnGetLocations:
							(s as IOnGetLocations)?.OnGetLocations((VeldalinLocation[])a, (bool)b);
							break;
						case Notification.OnGetProject:
							(s as IOnGetProject)?.OnGetProject((VeldalinProject)a, (bool)b);
							break;
						case Notification.OnGetProjectBimModels:
							(s as IOnGetProjectBimModels)?.OnGetProjectBimModels((BimModel[])a, (bool)b);
							break;
						case Notification.OnGetProjectConfiguration:
							(s as IOnGetProjectConfiguration)?.OnGetProjectConfiguration(
								(VeldalinProjectConfiguration)a,
								(bool)b);
							break;
						case Notification.OnGetProjects:
							(s as IOnGetProjects)?.OnGetProjects((VeldalinProject[])a, (bool)b);
							break;
						case Notification.OnGetUser:
							(s as IOnGetUser)?.OnGetUser((VeldalinUser)a, (bool)b);
							break;
						case Notification.OnPostBimGridline:
							(s as IOnPostBimGridline)?.OnPostBimGridline((BimGridline)a, (bool)b);
							break;
						case Notification.OnPostBimModel:
							(s as IOnPostBimModel)?.OnPostBimModel((BimModel)a, (bool)b);
							break;
						case Notification.OnPostBimModelRevision:
							(s as IOnPostBimModelRevision)?.OnPostBimModelRevision((BimModelRevision)a, (bool)b);
							break;
						case Notification.OnPostBimModelRevisionGridline:
							(s as IOnPostBimModelRevisionGridline)?.OnPostBimModelRevisionGridline(
								(BimModelRevisionGridline)a,
								(bool)b);
							break;
						case Notification.OnPostLocation:
							(s as IOnPostLocation)?.OnPostLocation((VeldalinLocation)a, (bool)b);
							break;
						// The only notification that uses c, and c must be a boxed bool.
						case Notification.OnUploadPath:
							(s as IOnUploadPath)?.OnUploadPath((string)a, (string)b, (bool)c);
							break;
						case Notification.OnUploadPaths:
							(s as IOnUploadPaths)?.OnUploadPaths((Dictionary<string, string>)a, (bool)b);
							break;
						case Notification.SelectCompany:
							(s as ISelectCompany)?.SelectCompany((long)a);
							break;
						case Notification.SelectProject:
							(s as ISelectProject)?.SelectProject((long)a);
							break;
						case Notification.ViewChange:
							(s as IViewChange)?.ViewChange((PluginView)a);
							break;
						default:
							// Thrown on the first subscriber, so no subscriber receives an unknown
							// notification.
							throw new ArgumentOutOfRangeException(nameof(n), n, null);
					}
				}
			}
			catch (Exception e)
			{
				LogHelper.Log.Error("Exception caught in PubSub.Publish():", e);
				// A bare throw keeps the original stack trace. The caller sees the exception after
				// it has been logged.
				throw;
			}
		}
	}
}

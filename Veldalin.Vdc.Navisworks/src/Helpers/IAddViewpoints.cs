/*
 * Subscriber contract that receives an array of viewpoint models from this plugin's Models
 * namespace.
 */
using Veldalin.Vdc.Navisworks.Models;
using Veldalin.Vdc.Utilities;

namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface IAddViewpoints : ISubscriber {
        void AddViewpoints(ViewpointItemModel[] viewpoints);
    }
}

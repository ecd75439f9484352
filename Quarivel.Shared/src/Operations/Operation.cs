using System.Collections.Generic;
using System.Linq;
using Quarivel.Shared.Validation;

namespace Quarivel.Shared.Operations
{
    /// <summary>
    /// One step of an operator: it may be skipped, its validators are checked, then it consumes the state.
    /// </summary>
    public abstract class Operation<TState>
    {
        protected virtual IEnumerable<IStateValidator<TState>> Validators => Enumerable.Empty<IStateValidator<TState>>();

        public abstract TState Consume(TState state);

        public abstract string GetMessage(TState state);

        public virtual bool ShouldBeSkipped(TState state) => false;

        public virtual string GetSkipMessage(TState state) => "Skipping.";

        /// <summary>
        /// The failure messages of the validators that do not accept the state; empty when all do.
        /// </summary>
        public IEnumerable<string> GetValidationFailures(TState state) =>
            Validators.Where(validator => !validator.IsValid(state)).Select(validator => validator.GetFailureMessage(state)).ToArray();
    }
}

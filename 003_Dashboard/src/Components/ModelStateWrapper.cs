/*
 * Adapts an MVC ModelStateDictionary to IModelStateWrapper, so validation code can check validity,
 * add errors and read them back through that interface. Every member forwards to the one
 * dictionary passed in, which the wrapper keeps as a reference, so changes show up on both sides.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Validate.Validation.ValidationCore;

namespace Dashboard.Components
{
    public class ModelStateWrapper : IModelStateWrapper
    {
        private readonly ModelStateDictionary _modelState;

        /// <summary>
        /// Конструктор
        /// </summary>
        public ModelStateWrapper(ModelStateDictionary modelState)
        {
            _modelState = modelState;
        }

        #region Члены IModelStateWrapper

        public bool IsValid
        {
            get { return _modelState.IsValid; }
        }

        public void AddModelError(string fieldName, string message)
        {
            _modelState.AddModelError(fieldName, message);
        }

        public IEnumerable<KeyValuePair<string, string>> ToDictionary()
        {
            foreach (var item in _modelState)
            {
                // Yields one pair per key, even when that key has no errors, in which case the
                // value is an empty string. Several messages are joined with "|", so errors "A"
                // and "B" on one field give "A|B".
                yield return new KeyValuePair<string, string>(item.Key, string.Join("|", item.Value.Errors.Select(el => el.ErrorMessage)));
            }
        }
        #endregion

        /// <summary>
        /// Неявный каст
        /// </summary>
        public static implicit operator ModelStateWrapper(ModelStateDictionary modelState)
        {
            // Each conversion creates a new wrapper, but all of them wrap the same dictionary.
            return new ModelStateWrapper(modelState);
        }

        public ModelStateDictionary GetModelState()
        {
            return _modelState;
        }
    }
}

using Validate.Validation.ValidationCore;

namespace Validate.Validation.Validator
{
    /// <summary>
    /// Выполняет проверки модели и пишет ошибки в состояние модели.
    /// </summary>
    public class ModelStateValidationEngine
    {
        private readonly IValidatorGetter<string> _validatorGetter;

        /// <summary>
        /// Движок для набора проверок.
        /// </summary>
        public ModelStateValidationEngine(IValidatorGetter<string> validatorGetter)
        {
            _validatorGetter = validatorGetter;
        }

        /// <summary>
        /// Для каждой сработавшей проверки добавляет ошибку её поля.
        /// </summary>
        public void Validate(IModelStateWrapper modelState)
        {
            foreach (var validator in _validatorGetter.Validators())
            {
                foreach (var pair in validator.Pairs)
                {
                    if (pair.IsInvalid())
                    {
                        modelState.AddModelError(validator.Field, pair.Message);
                    }
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using Validate.Validation.ValidationCore;
using Validate.Validation.Validator;
using Xunit;

namespace Dashboard.Tests.Libs
{
    public class ValidationTests
    {
        private class Getter : IValidatorGetter<string>
        {
            public IEnumerable<Validator<string>> Validators()
            {
                return new[]
                {
                    new Validator<string>("PlannedDate", new ValidationPair(() => new DateTime(2020, 1, 1) < DateTime.Now, "Нельзя запланировать задачу на прошедшую дату")),
                    new Validator<string>("Body", new[] { new ValidationPair(() => string.IsNullOrEmpty("text"), "Заполните комментарий") })
                };
            }
        }

        private class ModelState : IModelStateWrapper
        {
            public readonly List<KeyValuePair<string, string>> Errors = new List<KeyValuePair<string, string>>();

            public bool IsValid
            {
                get { return Errors.Count == 0; }
            }

            public void AddModelError(string fieldName, string message)
            {
                Errors.Add(new KeyValuePair<string, string>(fieldName, message));
            }

            public IEnumerable<KeyValuePair<string, string>> ToDictionary()
            {
                return Errors;
            }
        }

        [Fact]
        public void OnlyConditionsThatHoldBecomeErrorsOfTheirField()
        {
            var modelState = new ModelState();
            new ModelStateValidationEngine(new Getter()).Validate(modelState);

            Assert.Equal(new[] { new KeyValuePair<string, string>("PlannedDate", "Нельзя запланировать задачу на прошедшую дату") }, modelState.Errors);
        }
    }
}

/*
 * Supplies two named validators for a TaskViewModel, keyed "PlannedDate" and "Theme". Each pairs a
 * condition with a Russian message. The conditions are true for a planned date before the current
 * moment and for an empty or null theme.
 */
using System.Collections.Generic;
using Dashboard.DB.Models.TaskPlanner;
using System;
using Validate.Validation.ValidationCore;

namespace Dashboard.BusinessLogic
{
    public class TaskViewModelValidatorGetter : IValidatorGetter<string>
    {
        private readonly TaskViewModel _task;

        public TaskViewModelValidatorGetter(TaskViewModel task)
        {
            _task = task;
        }

        public IEnumerable<Validator<string>> Validators()
        {
            // The condition reads _task and DateTime.Now only when invoked, so later edits to the
            // model before validation are still seen. A time earlier the same day counts as past.
            var plannedDateValidator = new Validator<string>
                                 (
                                     "PlannedDate",
                                     new[] { new ValidationPair(() => _task.PlannedDate < DateTime.Now,
                                                        "Нельзя запланировать задачу на прошедшую дату") }
                                 );

            var themeValidator = new Validator<string>
                                 (
                                     "Theme",
                                     new[] { new ValidationPair(() => string.IsNullOrEmpty(_task.Theme),
                                                        "Заполните тему") }
                                 );

            return new[] { plannedDateValidator, themeValidator };
        }
    }
}

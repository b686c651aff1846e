/*
 * Supplies two named validators for a TaskPost, keyed "PlannedDate" and "Body". Each pairs a
 * condition with a Russian message. The conditions are true for a planned date before the current
 * moment and for an empty or null body.
 */
using System;
using System.Collections.Generic;
using Dashboard.DB.Models.TaskPlanner;
using Validate.Validation.ValidationCore;

namespace Dashboard.BusinessLogic
{
    public class TaskPostValidatorGetter : IValidatorGetter<string>
    {
        private readonly TaskPost _taskPost;

        public TaskPostValidatorGetter(TaskPost taskPost)
        {
            _taskPost = taskPost;
        }

        public IEnumerable<Validator<string>> Validators()
        {
            // The lambdas capture the instance and read its values and DateTime.Now whenever they
            // run, not when Validators is called. As a result, an earlier time on the same day
            // already counts as past.
            var plannedDateValidator = new Validator<string>
                                 (
                                     "PlannedDate",
                                     new[] { new ValidationPair(() => _taskPost.PlannedDate < DateTime.Now,
                                                        "Нельзя запланировать задачу на прошедшую дату") }
                                 );

            var bodyValidator = new Validator<string>
                                 (
                                     "Body",
                                     new[] { new ValidationPair(() =>string.IsNullOrEmpty(_taskPost.Body),
                                                        "Заполните комментарий") }
                                 );

            return new[] { plannedDateValidator, bodyValidator };
        }
    }
}

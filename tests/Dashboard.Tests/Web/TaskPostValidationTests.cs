/*
 * Runs the TaskPost validator over a ModelStateDictionary and expects only PlannedDate to carry an
 * error when the planned date is in the past and the body is filled. ModelStateWrapper adapts the
 * MVC dictionary to the validation engine, so errors land under the property names.
 */
using System;
using System.Web.Mvc;
using Dashboard.BusinessLogic;
using Dashboard.Components;
using Dashboard.DB.Models.TaskPlanner;
using Validate.Validation.Validator;
using Xunit;

namespace Dashboard.Tests.Web
{
    /// <summary>
    /// Проверка поста задачи, как в TasksController: ошибку получает только поле, чьё условие выполнено.
    /// </summary>
    public class TaskPostValidationTests
    {
        [Fact]
        public void PastPlannedDate_IsTheOnlyError()
        {
            var modelState = new ModelStateDictionary();
            var post = new TaskPost { PlannedDate = new DateTime(2020, 1, 1), Body = "Комментарий" };

            new ModelStateValidationEngine(new TaskPostValidatorGetter(post)).Validate(new ModelStateWrapper(modelState));

            Assert.Equal(new[] { "PlannedDate" }, modelState.Keys);
            Assert.Equal("Нельзя запланировать задачу на прошедшую дату", modelState["PlannedDate"].Errors[0].ErrorMessage);
        }
    }
}

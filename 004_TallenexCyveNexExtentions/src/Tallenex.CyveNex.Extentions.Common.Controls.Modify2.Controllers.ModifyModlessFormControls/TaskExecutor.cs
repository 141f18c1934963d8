using System;

namespace Tallenex.CyveNex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls
{
    /// <summary>
    /// Runs the forms' Revit work: at once for modal forms, or through the executor set for modeless ones (which queues the
    /// work for Revit's Idling event). The executor is kept in the application domain under its name, so every tool shares it.
    /// </summary>
    public static class TaskExecutor
    {
        private static string _executorName;

        public static void SetModellesTaskExecutor(Action<Action> executor, string name)
        {
            _executorName = name;
            AppDomain.CurrentDomain.SetData(name, executor);
        }

        public static void ExecuteTask(Action task)
        {
            task();
        }

        /// <summary>Hands the task to the executor set, or runs it at once when none was set.</summary>
        public static void ExecuteTaskModalOrModless(Action task)
        {
            Action<Action> executor = _executorName == null ? null : AppDomain.CurrentDomain.GetData(_executorName) as Action<Action>;
            (executor ?? ExecuteTask)(task);
        }
    }
}

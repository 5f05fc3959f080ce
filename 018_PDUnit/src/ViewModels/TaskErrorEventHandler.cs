namespace PDUnit.ViewModels
{
	/// <summary>
	/// Событие обработки ошибок обработки задия на измерения.
	/// </summary>
	/// <param name="sender"> Объект, сгенерировавший событие. </param>
	/// <param name="e"> Данные о событии. </param>
    public delegate void TaskErrorEventHandler(object sender, TaskErrorEventArgs e);
}

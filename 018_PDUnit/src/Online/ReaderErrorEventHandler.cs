namespace PDUnit.Online
{
    /// <summary>
    /// Обработчик ошибок на считывателе данных.
    /// </summary>
    /// <param name="sender"> Объект, сгенеривровавший ошибку. </param>
    /// <param name="e"> Данные об ошибке. </param>
    public delegate void ReaderErrorEventHandler(object sender, ReaderErrorEventArgs e);
}

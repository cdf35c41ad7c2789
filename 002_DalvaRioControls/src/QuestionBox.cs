namespace DalvaRio.Controls {
    /// <summary>
    /// Static helpers for questions; the program sets the shared title at start.
    /// </summary>
    public class QuestionBox {
        /// <summary>
        /// This is a shared static title, read at each call of the overloads that take no title.
        /// </summary>
        public static string DefaultTitle = "Question";
    }
}

namespace DalvaRio.Controls {
    /// <summary>
    /// Holds the shared title of questions, which the program sets at start.
    /// </summary>
    public class QuestionBox {
        public static string DefaultTitle = "Question";
    }
}

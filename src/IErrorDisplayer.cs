/// <summary>
/// Declares showing an error with a title and a message.
/// </summary>
public interface IErrorDisplayer
{
    void Display(string title, string message);
}

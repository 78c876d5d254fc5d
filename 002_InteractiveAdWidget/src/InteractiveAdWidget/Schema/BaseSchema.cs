namespace InteractiveAdWidget.Schema
{
    /// <summary>
    /// Base of the classes naming a model's JSON keys.
    /// </summary>
    public class BaseSchema
    {
    }
}

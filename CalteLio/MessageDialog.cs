namespace CalteLio
{
    /// <summary>The message box templates of MessageBoxDialog.</summary>
    public enum MessageDialogType
    {
        /// <summary>
        /// None is the value a field of either enum holds by default.
        /// </summary>
        None,
        QuestionWithOKTemplate,
        QuestionWithOKCancelTemplate,
        InformationWithOKTemplate,
        QuestionWithYesNoTemplate,
        SuccessWithOKTemplate,
        WarningWithOKTemplate
    }

    public enum MessageDialogResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No
    }
}

using CF.Online;
using MelriLor.Core;

/// <summary>
/// This class provides context for an error that has happened during a service request
/// It provides the message and title to display, button labels and actions
/// The service can also allow the cancellation of a request to return early from a popup without doing anything
/// </summary>
public class ErrorContext
{
	public delegate void ButtonAction();

	public ButtonAction ActionOnButton01 {get; private set;}
	public ButtonAction ActionOnButton02 {get; private set;}

  //The localisation keys for the title and message
	public string TitleKey {get; set;}
	public string MessageKey {get; set;}

  //The string to present if no localisation is found
  public string DefaultEnglishString {get; private set;}

  //The localisation keys for the button labels
	public string Button01Key {get; set;}
	public string Button02Key {get; set;}
	
	public enum ErrorContextType
	{
		OkButton,
		RetryNoCancelButton,
		RetryCancelButtons,
		CustomButtons,
	}

	//Whether the buttons should appear and their visibility
	public bool ShowButton1 {get; set;}
	public bool ShowButton2 {get; set;}
	
	//Any extra specifics
	public bool ShowErrorCode {get; set;}
	public int ErrorCode {get; set;}
  public bool ShowNoWifiIcon {get; set;}

  public ErrorContextType ContextType {get; private set;}
	
	private ErrorContext()
	{
		ShowButton1 = true;
	}

  public static ErrorContext CreateOfflineContext(ButtonAction retry, bool allowCancel = false)
  {
    return new ErrorContext() { 
      MessageKey = "ErrorPopup_Offline", 
		  TitleKey     = "ErrorPopup_OfflineTitle", 
      Button01Key  = "ErrorPopup_Retry", 
      Button02Key  = "ErrorPopup_Cancel", 
      ShowButton1  = true,
      ShowButton2  = allowCancel,
      ActionOnButton01 = retry,
      ActionOnButton02 = null,
      DefaultEnglishString = "No connection found.\n Plase check your internet connection and try again",
		  ContextType  = allowCancel ? ErrorContextType.RetryCancelButtons : ErrorContextType.RetryNoCancelButton,
      ShowNoWifiIcon = true,
      ShowErrorCode = false
    };
  }

  /// <summary>Creates a context indicating that there was an error retrieving something from the service that can be ignored, tried again or cancelled
  /// messageKey is The condition that has occcurred
  /// okAction will call retry ignoeing any pendingError that always occured because the service could not return data (those re handled in GetErrorContext)
  /// englishIfNoTransltion is a string to be used if there is no localisation found
  /// showOKButton whether or not the OK button should be shown
  /// showNoWifiIcon whether or not the no wifi (branded) icon should be shown
  /// </summary>
  public static ErrorContext CreateMessageError(string messageKey, ButtonAction okAction = null, string englishIfNoTranslation = "", bool showOKButton = true, bool showNoWifiIcon = false)
	{
    if (NetworkState.CurrentState == IRestService.RequestErrorType.NetworkUnavailable)
    {
      return CreateOfflineContext(okAction);
    }

    return new ErrorContext() { 
		MessageKey = messageKey, 
		TitleKey     = "ErrorPopup_Title", 
		Button01Key  = "Common_Button_OK", 
		ShowButton1 = showOKButton,
		ShowButton2  = false, 
		ActionOnButton01 = okAction,
      DefaultEnglishString = englishIfNoTranslation,
      ContextType = ErrorContextType.OkButton,
      ShowNoWifiIcon = showNoWifiIcon
    };
  }

  /// <summary>Creates a context indicating that there was an error retrieving something from the service that can be ignored, tried again or cancelled
  /// messageKey is The condition that has occcurred
  /// okAction will call retry ignoeing any pendingError that always occured because the service could not return data (those re handled in GetErrorContext)
  /// englishIfNoTransltion is a string to be used if there is no localisation found
  /// showNoWifiIcon whether or not the no wifi (branded) icon should be shown
  /// </summary>
  public static ErrorContext CreateRetryNoCancelError(string messageKey, ButtonAction okAction = null, string englishIfNoTranslation = "", bool showNoWifiIcon = false)
  {
    if (NetworkState.CurrentState == IRestService.RequestErrorType.NetworkUnavailable)
    {
      return CreateOfflineContext(okAction);
    }

    return new ErrorContext()
    {
      MessageKey = messageKey,
      TitleKey = "ErrorPopup_Title",
      Button01Key = "ErrorPopup_Retry",
      ShowButton2 = false,
      ActionOnButton01 = okAction,
      DefaultEnglishString = englishIfNoTranslation,
      ContextType = ErrorContextType.RetryNoCancelButton,
      ShowNoWifiIcon = showNoWifiIcon
    };
  }

  /// <summary>Creates a context indicating that there was an error retrieving something from the service that can be ignored, tried again or cancelled
  /// messageKey is The condition that has occcurred
  /// cancelAction is optional and allows the popup to return early from a service request without doing anything or retrying
  /// retryAction will call retry ignoeing any pendingError that always occured because the service could not return data (those re handled in GetErrorContext)
  /// englishIfNoTransltion is a string to be used if there is no localisation found
  /// showNoWifiIcon whether or not the no wifi (branded) icon should be shown
  /// </summary>
	public static ErrorContext CreateRetryError(string messageKey, ButtonAction cancelAction = null, ButtonAction retryAction = null, string englishIfNoTranslation = "", bool showNoWifiIcon = false)
	{
    ErrorContext errorContext = new ErrorContext() { 
		    TitleKey     = "ErrorPopup_Title", 
		    Button01Key  = "ErrorPopup_Retry", 
		    Button02Key  = "ErrorPopup_Cancel", 
		    ShowButton2  = true, 
		    ActionOnButton01 = retryAction,
	      ActionOnButton02 = cancelAction,
        ContextType = ErrorContextType.RetryCancelButtons,
        ShowNoWifiIcon = showNoWifiIcon,
    };

    if (NetworkState.CurrentState == IRestService.RequestErrorType.NetworkUnavailable)
    {
      errorContext.MessageKey = "ErrorPopup_Offline";
      errorContext.TitleKey = "ErrorPopup_OfflineTitle";
      errorContext.DefaultEnglishString = "No connection found.\n Plase check your internet connection and try again";
    }
    else
    {
      errorContext.MessageKey = messageKey;
      errorContext.TitleKey = "ErrorPopup_Title";
      errorContext.DefaultEnglishString = englishIfNoTranslation;
    }

    return errorContext;
  }

  /// <summary>Creates a context indicating that there was an error retrieving something from the service that can be ignored, tried again or cancelled
  /// messageKey is The condition that has occcurred
  /// okAction will call retry ignoeing any pendingError that always occured because the service could not return data (those re handled in GetErrorContext)
  /// englishIfNoTransltion is a string to be used if there is no localisation found
  /// </summary>
  public static ErrorContext CreateCustomError(string messageKey, string titleKey, string button01Key, ButtonAction button01Action, string button02Key = "ErrorPopup_Cancel", ButtonAction buttonO2Action = null, bool showNoWifiIcon = false)
  {
    return new ErrorContext()
    {
      MessageKey = messageKey,
      TitleKey = titleKey,
      Button01Key = button01Key,
      Button02Key = button02Key,
      ShowButton2 = true,
      ActionOnButton01 = button01Action,
      ActionOnButton02 = buttonO2Action,
      DefaultEnglishString = string.Empty,
      ContextType = ErrorContextType.CustomButtons,
      ShowNoWifiIcon = showNoWifiIcon
    };
  }

  public void SetErrorCode(int errorCode)
  {
    ShowErrorCode = true;
    ErrorCode     = errorCode;
  }

  public void SetButtonActions(ButtonAction button01Action, ButtonAction button02Action)
  {
    ActionOnButton01 = button01Action;
    ActionOnButton02 = button02Action;
  }
}

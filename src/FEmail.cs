/*
 * Sends bug-report mail. APISendWithImageAndFiles builds a message with an optional image and file
 * attachments and sends it over authenticated SMTP, either queued asynchronously, with
 * SendCompleted logging the outcome, or blocking. ShowComposerWithImageAndFiles instead passes the
 * same data through JNI to a Java method on the current Android activity, which returns a boxed
 * Boolean.
 */
using System;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Net.Mail;


using UnityEngine;


public class FEmail
{
	public static string SenderEmail = "support@studio.example";
	public static string SmtpUserName = "postmaster@mg.studio.example";
	public static string SmtpPassword = "YOUR_SMTP_PASSWORD";

	/// <summary>
	/// Returns true once the message has been sent (blocking) or only queued (async); any exception
	/// while building or sending is logged and returns false.
	/// </summary>
	public static bool APISendWithImageAndFiles(string recipient, string bccRecipient, string title, string body, string imageFilename, float jpgCompressionQuality,
	                                            string[] additionalFiles, string sendMethod = null, string cancelMethod = null, bool allowAsync = true)
	{
		FLog.UnityLog("FEmail.APISendWithImageAndFiles: " + title);

        try
        {
            string from = "Legend BugReport";
            // The sender's display name is the player's bug-report name when one is set.
            if (FApp.PlayerData != null && FCoreUtil.Valid(FApp.PlayerData.BugReportName))
                from = FApp.PlayerData.BugReportName;

            MailMessage mail = new MailMessage();
            mail.From = new MailAddress(SenderEmail, 
                                        from + " (LegendBugReport)");
            mail.To.Add(recipient);
            if (FCoreUtil.Valid(bccRecipient))
                mail.Bcc.Add(bccRecipient);

            mail.Subject = title;
            mail.Body = body;
            // Replies also go to the recipient address.
            mail.ReplyTo = new MailAddress(recipient);

            if (!string.IsNullOrEmpty(imageFilename))
            {
                // A missing image is logged and the mail goes out without it.
                try
                {
                    mail.Attachments.Add(new Attachment(imageFilename));
                }
                catch (FileNotFoundException)
                {
                    FLog.UnityError("could not find image: " + imageFilename);
                }
            }

            for (int i = 0; i < additionalFiles.Length; i++)
            {
                if (string.IsNullOrEmpty(additionalFiles[i]))
                    continue;

                FileStream fs;
                try
                {
					// FileShare.ReadWrite lets a file that another stream still holds open for
					// writing be attached.
					fs = new FileStream(additionalFiles[i], FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                }
                catch (FileNotFoundException)
                {
                    FLog.UnityError("could not find attachment: " + additionalFiles[i]);
                    continue;
                }

                Attachment attachment = new Attachment(fs, "application/octet-stream");
                attachment.TransferEncoding = System.Net.Mime.TransferEncoding.Base64;
                // The attachment is named after the file, without its directory.
                attachment.Name = Path.GetFileName(additionalFiles[i]);

                mail.Attachments.Add(attachment);
            }

			// With port 587 and EnableSsl set, SmtpClient upgrades the connection with STARTTLS.
			SmtpClient smtp = new SmtpClient("smtp.mailgun.org", 587);
			smtp.Credentials = new NetworkCredential(SmtpUserName, SmtpPassword);
			smtp.UseDefaultCredentials = false;
            smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
            smtp.EnableSsl = true;

            smtp.SendCompleted += SendCompleted;

            if (allowAsync)
            {
                // The title is passed as the user token and appears as UserState in
                // SendCompleted's log lines.
                smtp.SendAsync(mail, title);
            }
            else
            {
                smtp.Send(mail);
                FLog.UnityLog("Send mail (blocking) completed");
            }
            
            return true;
        }
        catch (Exception e)
        {
            FLog.UnityError("exception sending mail: " + e);
            return false;
        }
    }
	
	/// <summary>
	/// Logs a cancelled send or a failed send as an error; otherwise logs completion.
	/// </summary>
	private static void SendCompleted(object sender, AsyncCompletedEventArgs e) {
        if (e.Cancelled) {
            FLog.UnityError("Email send async cancelled: " + e.UserState);
        }
        if (e.Error != null) {
            FLog.UnityError("Send mail async error: " + e.UserState + " -- " + e.Error);
        } else {
            FLog.UnityLog("Send mail async completed: " + e.UserState);
        }
    }

    /// <summary>
    /// Reports on every call that a composer can be shown.
    /// </summary>
    public static bool CanShowComposer()
    {
        return true;
    }

    public static bool ShowComposerWithImageAndFiles(string recipient, string bccRecipient, string title, string body, string imageFilename, float jpgCompressionQuality,
		                                           string[] additionalFiles, string sendMethod = null, string cancelMethod = null, bool allowAsync = true)
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		// This signature must match the Java method exactly: five strings, a float, a string array
		// and two strings, returning java.lang.Boolean. The args below follow that order.
		IntPtr methodID = AndroidJNIHelper.GetMethodID(currentActivity.GetRawClass(), "EmailSendWithImageAndFiles", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;F[Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)Ljava/lang/Boolean;");

		IntPtr additionalFilesJNI = AndroidJNIHelper.ConvertToJNIArray(additionalFiles);
		FLog.UnityLog("additionalFilesJNI: " + additionalFilesJNI);
		
		jvalue[] args = new jvalue[9];
		args[0].l = AndroidJNI.NewStringUTF(recipient);
		args[1].l = AndroidJNI.NewStringUTF(bccRecipient);
		args[2].l = AndroidJNI.NewStringUTF(title);
		args[3].l = AndroidJNI.NewStringUTF(body);
		args[4].l = AndroidJNI.NewStringUTF(imageFilename);
		args[5].f = jpgCompressionQuality;
		args[6].l = additionalFilesJNI;
		args[7].l = AndroidJNI.NewStringUTF(sendMethod);
		args[8].l = AndroidJNI.NewStringUTF(cancelMethod);

		IntPtr result = AndroidJNI.CallObjectMethod(currentActivity.GetRawObject(), methodID, args);
		// A null Java result counts as failure; otherwise the Boolean is unboxed through
		// booleanValue.
		if (result == IntPtr.Zero)
			return false;
		IntPtr booleanValueID = AndroidJNI.GetMethodID(AndroidJNI.GetObjectClass(result), "booleanValue", "()Z");
		return AndroidJNI.CallBooleanMethod(result, booleanValueID, new jvalue[0]);
    }
}

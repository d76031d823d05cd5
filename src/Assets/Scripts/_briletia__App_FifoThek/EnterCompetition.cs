/*
 * Posts a competition entry as a form to TargetURL in a coroutine once doSubmit is set, and
 * records the outcome in the submitted and submission_error flags.
 */
using UnityEngine;
using System.Collections;


public class EnterCompetition : MonoBehaviour
{

    public string TargetURL = "http://competition.example/index.php";

    public int ZahlDerFiFos;

    public bool doSubmit = false;
    public bool submitted = false;
    public bool submission_error = false;

    public string Vorname = System.String.Empty;
    public string Nachname = System.String.Empty;
    public string EMail = System.String.Empty;
    public string Datum = System.String.Empty;

    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {
        // Polled each frame so that another component can request a send by setting doSubmit; once
        // submitted is true, further requests are ignored.
        if (doSubmit && !submitted)
        {
            submit();
        }
    }

    public void submit()
    {
        // The flag is cleared before the coroutine starts, so the next frame does not start a
        // second request while the first is still pending.
        doSubmit = false;
        StartCoroutine(postCompetitionEntry());
    }

    public IEnumerator postCompetitionEntry()
    {
        WWWForm form = new WWWForm();
        form.AddField("name", Nachname);
        form.AddField("firstname", Vorname);
        form.AddField("email", EMail);
        form.AddField("date", Datum);
        form.AddField("fifoCount", ZahlDerFiFos);
        Debug.Log(Nachname);
        Debug.Log(Vorname);
        Debug.Log(EMail);
        Debug.Log(Datum);
        Debug.Log(ZahlDerFiFos);
        Debug.Log("Sending form: " + form);
        Debug.Log(form.data);
        Debug.Log(form.headers);
        WWW w = new WWW(TargetURL, form);
        // Yielding the WWW suspends the coroutine until the request finishes. A non-empty error
        // string marks failure and leaves submitted false, so a later request can retry.
        yield return w;
        if (!string.IsNullOrEmpty(w.error))
        {
            submission_error = true;
            print(w.error);
        }
        else
        {
            print("Successfully submitted competition entry!");
            submitted = true;
        }
    }
}

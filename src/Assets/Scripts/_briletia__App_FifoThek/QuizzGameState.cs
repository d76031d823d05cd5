/*
 * Shows the current target's three-answer question with its avatar in a quizz pose. An answer
 * button calls onAnswerPressed with 1 to 3, which colours the chosen answer green or red and
 * reports the result to the manager. Only a correct answer completes the target. When an already
 * completed target is re-entered, its correct answer is shown highlighted.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuizzGameState : GameState
{
    public RectTransform QuizzPanel;

    public Text question;
    public Text answerA;
    public Text answerB;
    public Text answerC;

    public Sprite whiteBackground;
    public Sprite greyBackground;
	public Sprite blueBackground;
	public Sprite redBackground;
	public Sprite greenBackground;

    public GameObject   Avatar;

    private TargetInformation ti;

	/// <summary>
	/// Grey text is used for unselected answers; the selected answer is drawn in white over its
	/// coloured background.
	/// </summary>
	private Color normalText = new Color(0.5f, 0.5f, 0.5f); 
	private Color whiteText = new Color(1.0f, 1.0f, 1.0f); 

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public override void onStateEnter()
    {
        Debug.Log("QuizzGameState: Entering State");
        base.onStateEnter();

        ti = ((FifoThekGameStateManager)Manager).getCurrentTargetInformation();

        question.text = ti.question;

        answerA.text = ti.answerA;
        answerB.text = ti.answerB;
        answerC.text = ti.answerC;

		// For a completed target the correct answer is preselected; -1 resets all three answers to
		// their neutral look.
		if(ti.completed)
		{
			colorizeBackgrounds(ti.correctAnswer);
		}
		else
		{
       		colorizeBackgrounds(-1);
		}

		print("Avatar is " + ti.avatar);

		int i = Avatar.transform.childCount;

		// Enables only the child whose name equals ti.avatar and disables all others.
		while((--i) >= 0)
		{
			print("Scanning avatar " + Avatar.transform.GetChild(i).gameObject.name);

			if(Avatar.transform.GetChild(i).gameObject.name == ti.avatar)
			{
				Avatar.transform.GetChild(i).gameObject.SetActive(true);			

				AvatarState avatarState = Avatar.transform.GetChild(i).GetComponentInChildren<AvatarState>();

				print("Setting avatar to quizzing!");

				if(avatarState != null)
				{
					avatarState.state = AvatarState.AvatarStateType.QUIZZING;
				}
			}				
			else
				Avatar.transform.GetChild(i).gameObject.SetActive(false);
		}
        
        QuizzPanel.gameObject.SetActive(true);
    }

    public override void onStateLeave()
    {
        Debug.Log("QuizzGameState: Leaving State");
        base.onStateLeave();

		int i = Avatar.transform.childCount;

		while((--i) >= 0)
		{
			Avatar.transform.GetChild(i).gameObject.SetActive(false);
		}

        QuizzPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// A wrong answer still calls completeTarget with false, which leaves the target open and
    /// switches nothing, so the panel stays up for another try.
    /// </summary>
    public void onAnswerPressed(int answer)
    {
        colorizeBackgrounds(answer);

        ((FifoThekGameStateManager)Manager).completeTarget(ti.targetID, answer == ti.correctAnswer);
    }

    /// <summary>
    /// Resets all three answers first, then marks only the chosen one. For example, answer 2 with
    /// correctAnswer 2 turns B green, while with correctAnswer 3 it turns B red and leaves C
    /// neutral. The neutral background is grey for B and white for A and C, and values outside 1 to
    /// 3 leave all three neutral.
    /// </summary>
    private void colorizeBackgrounds(int answer)
    {
        answerA.transform.parent.GetComponent<Image>().sprite = whiteBackground;
		answerA.color = normalText;
        answerB.transform.parent.GetComponent<Image>().sprite = greyBackground;
		answerB.color = normalText;
        answerC.transform.parent.GetComponent<Image>().sprite = whiteBackground;
		answerC.color = normalText;

        if (answer == 1)
        {
			answerA.color = whiteText;
            answerA.transform.parent.GetComponent<Image>().sprite = (answer == ti.correctAnswer) ? greenBackground : redBackground;
        }
        if (answer == 2)
        {
			answerB.color = whiteText;
            answerB.transform.parent.GetComponent<Image>().sprite = (answer == ti.correctAnswer) ? greenBackground : redBackground;
        }
        if (answer == 3)
        {
			answerC.color = whiteText;
            answerC.transform.parent.GetComponent<Image>().sprite = (answer == ti.correctAnswer) ? greenBackground : redBackground;
        }
    }

    /// <summary>
    /// Parameterless wrappers for UI buttons, mapping A, B and C to 1, 2 and 3.
    /// </summary>
    public void onAnswerAPressed()
    {
        onAnswerPressed(1);
    }

    public void onAnswerBPressed()
    {
        onAnswerPressed(2);
    }

    public void onAnswerCPressed()
    {
        onAnswerPressed(3);
    }
}

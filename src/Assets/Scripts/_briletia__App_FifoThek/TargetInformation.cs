/*
 * Plain data record for one scan target: its number, ID, location labels, game type, avatar name,
 * an optional question with three answers and the 1-based correct answer, and a completion flag.
 */
using UnityEngine;

public class TargetInformation
{    
    public int number;
    public string targetID;
    public string targetPositionType;
    public string targetPosition;
    public string gameType;
    public string avatar;
    public string question;
    public string answerA;
    public string answerB;
    public string answerC;
    /// <summary>
    /// 1, 2 or 3 selects answer A, B or C; entries without a question use -1.
    /// </summary>
    public int correctAnswer;
    /// <summary>
    /// Set by the manager on completion and read by the quizz state to show the correct answer on
    /// re-entry.
    /// </summary>
    public bool completed;

    public TargetInformation(int number, string id, string positionType, string position, string game, string avatar, string question, string A, string B, string C, int correct, bool comp)
    {
		this.number = number; 
        targetID = id;
        targetPositionType = positionType;
        targetPosition = position;
        gameType = game;
        this.avatar = avatar;
        this.question = question;
        answerA = A;
        answerB = B;
        answerC = C;
        correctAnswer = correct;
        completed = comp;
    }
}

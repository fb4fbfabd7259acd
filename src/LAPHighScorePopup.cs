/*
 * Shows the high score, first raising it to the current score when that is higher.
 */
using UnityEngine;

public class LAPHighScorePopup : PopUp
{
    exSpriteFont _highscoreSprFnt;

    public void setHighScore()
    {
        if (!_highscoreSprFnt)
            _highscoreSprFnt = transform.Find("highScoreFnt").GetComponent<exSpriteFont>();

        if (LAPPlayerInfo.instance.score > LAPPlayerInfo.instance.highScore)
            LAPPlayerInfo.instance.highScore = LAPPlayerInfo.instance.score;
        _highscoreSprFnt.text = LAPPlayerInfo.instance.highScore + string.Empty;
    }
}

/*
 * Home screen whose only job is to set its description label to a given text.
 */
using UnityEngine;

public class HomeScreen : UIScreen
{

    [SerializeField]
    private UILabel _descriptionLabel;

    public void SetLocationDescription(string description)
    {
        _descriptionLabel.text = description;
    }
}

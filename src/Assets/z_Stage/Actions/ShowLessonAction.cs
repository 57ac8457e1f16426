/*
 * For episode levels, shows the lesson tied to the level once per episode and ends when the lesson
 * closes. Other sources, and levels without a lesson, end at once.
 */
using UnityEngine;

public class ShowLessonAction : BaseAction
{
    public ShowLessonAction()
    {

    }
    public override bool CanStart()
    {
        return true;
    }
    public override bool Start()
    {
        base.Start();

        if (Globals.Level.Source != LevelSource.Episode)
        {
            End();
            return true;
        }

        LessonType lessonType = EpisodeManager.Instance.Current.GetLessonForLevelID(Globals.Level.Data.ID);

        if (lessonType != LessonType.None && SaveUtils.GetLastEpisodeForLesson(lessonType) != EpisodeManager.Instance.Current.Data.ID)
        {
            // The episode is recorded before the lesson is shown, so a replay within the same
            // episode skips the lesson.
            SaveUtils.SetLastEpisodeForLesson(lessonType, EpisodeManager.Instance.Current.Data.ID);
            LessonManager.Instance.ShowLesson(lessonType, End);
        }
        else
        {
            End();
        }


        return true;
    }

}

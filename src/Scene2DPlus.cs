/*
 * Scene base that passes false to Scene2D and adds an empty hook for question answers.
 */
using umw;

namespace FENNOVEL
{
    class Scene2DPlus : Scene2D
    {
        public Scene2DPlus() : base(false) { }
        /// <summary>質問の答えを受け取るやつ</summary>
        public virtual void GetQuestionResult(int QuestionID, bool Result) { }
    }
}

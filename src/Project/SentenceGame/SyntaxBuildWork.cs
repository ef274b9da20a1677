/*
 * Holds plain data for a question-and-answer session: settings such as question count and time
 * limit, running totals, and a list of records that each hold question text, given and correct
 * answers, time taken and result. The list starts empty and has no methods.
 */
namespace Project.SentenceGame {
	/// <summary>
	/// All fields are public with no checks, so nothing here keeps the totals in step with the
	/// entries in the list.
	/// </summary>
	public class SyntaxBuildWork {
		/// <summary>問題分出題数</summary>
		public int m_QuestionNum;
		/// <summary>制限時間</summary>
		public int m_LimitTime;

		/// <summary>総回答時間</summary>
		public float m_TotalAnserTime;
		/// <summary>総問題数</summary>
		public int m_TotalQuestionNum;
		/// <summary>総回答数</summary>
		public int m_TotalAnserNum;

		/// <summary>問題/回答情報リスト</summary>
		public System.Collections.Generic.List<QuestionInfo> m_QuestionInfoList = new System.Collections.Generic.List<QuestionInfo>();

		/// <summary>問題/回答情報クラス</summary>
		public class QuestionInfo{
			/// <summary>問題文</summary>
			public string m_QuestionText;
			/// <summary>回答文</summary>
			public string m_AnserText;
			/// <summary>正解回答文</summary>
			public string m_CorrectAnserText;
			/// <summary>所要時間</summary>
			public float m_ElapsedTime;
			/// <summary>正否</summary>
			public bool m_AnserResult;
		}
	}
}

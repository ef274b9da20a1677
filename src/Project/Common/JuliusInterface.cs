/*
 * Bridges a native speech recognizer library, UnityJulius, and a separate microphone plugin into
 * Unity through static P/Invoke wrappers and callback methods. Initialize sets up the engine,
 * CallbackRegist hands it the static callback methods, the SetCallbackEvent methods install
 * managed handlers, and StartRecog, StopRecog, PauseRecog, ResumeRecog and the grammar calls drive
 * recognition; the code itself checks no order between these calls. Native events arrive in the
 * static callback methods, which log to the Unity console, copy native pointers into managed
 * arrays with GetNativeArray, and forward to whatever handler the matching static field holds at
 * that moment. The handler fields and the keptCallbacks list are process-wide state shared by
 * every caller.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;


using System.Diagnostics;


namespace Project.Common
{
	/// <summary>
	/// Every member is static, so the class works as one process-wide bridge; there is no
	/// per-instance state and all callers share the same handlers and kept delegates.
	/// </summary>
	public class JuliusInterface
	{

		#region callback externs

		/// <summary>
		/// Cdecl makes each marshalled function pointer use the C calling convention; each
		/// delegate's parameter layout has to match what its registration function expects, or
		/// arguments are read wrongly on the native side.
		/// </summary>
		[UnmanagedFunctionPointer( CallingConvention.Cdecl )] public delegate void UnityJuliusEventCallback();
		[UnmanagedFunctionPointer( CallingConvention.Cdecl )] public delegate void UnityJuliusResultCallback( string key, string value );
		/// <summary>
		/// SizeParamIndex = 2 makes the marshaller build the string array with as many elements as
		/// the third argument, size; for example, size 4 yields a four-element string[] built from
		/// four C strings.
		/// </summary>
		[UnmanagedFunctionPointer( CallingConvention.Cdecl )] public delegate void UnityJuliusResultStrListCallback( [MarshalAs( UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 2 )] string[] strResult, int data, int size );
		[UnmanagedFunctionPointer( CallingConvention.Cdecl )] public delegate void UnityJuliusResultPhonemeListCallback( [MarshalAs( UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 2 )] string[] strResult, int data, int size );
		/// <summary>
		/// The two probability lists arrive as raw pointers rather than marshalled arrays;
		/// CallbackResult_phoneme_prob reads num floats from each with GetNativeArray.
		/// </summary>
		[UnmanagedFunctionPointer( CallingConvention.Cdecl )] public delegate void UnityJuliusResultPhonemeProbCallback( IntPtr en_prob, IntPtr ja_prob, int num, float level_score );
		[UnmanagedFunctionPointer( CallingConvention.Cdecl )] public delegate void UnityJuliusResultConfidenceListCallback( IntPtr result, int size, int num );
		/// <summary>
		/// Both string arrays take their length from the fourth argument, size, so words and
		/// phonemes always arrive with the same count; the confidences stay a raw pointer and are
		/// read as size floats.
		/// </summary>
		[UnmanagedFunctionPointer( CallingConvention.Cdecl )] public delegate void UnityJuliusRecogResultCallback( [MarshalAs( UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 3 )] string[] strResult, [MarshalAs( UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr, SizeParamIndex = 3 )] string[] phonomeResult, IntPtr confidenceResult, int size );
		[UnmanagedFunctionPointer( CallingConvention.Cdecl )] public delegate void UnityJuliusMessageCallback( string key, string value );

		/// <summary>
		/// values points at num 16-bit samples, which AdinCaptured copies into a managed short[].
		/// </summary>
		[UnmanagedFunctionPointer( CallingConvention.Cdecl )] public delegate void UnityJuliusVoiceCallback( IntPtr values, int num );

		/// <summary>
		/// The managed implementations of these audio hooks, AudioStandby through AudioTerminate,
		/// return true whether or not a handler is installed.
		/// </summary>
		[UnmanagedFunctionPointer( CallingConvention.Cdecl )] public delegate bool UnityJuliusAudioStandbyCallback( int num );
		[UnmanagedFunctionPointer( CallingConvention.Cdecl )] public delegate bool UnityJuliusAudioBeginCallback( IntPtr args );
		[UnmanagedFunctionPointer( CallingConvention.Cdecl )] public delegate bool UnityJuliusAudioEndCallback();
		[UnmanagedFunctionPointer( CallingConvention.Cdecl )] public delegate bool UnityJuliusAudioTerminateCallback();

		/// <summary>
		/// buf is native memory to be filled with up to sampnum samples, and the return value is
		/// how many samples were written.
		/// </summary>
		[UnmanagedFunctionPointer( CallingConvention.Cdecl )] public delegate int UnityJuliusAudioReadCallback( IntPtr buf, int sampnum );
		/// <summary>
		/// Managed counterpart of the audio-read hook: it fills a short[] instead of native memory,
		/// and AudioRead copies the result across.
		/// </summary>
		public delegate int JuliusInterfaceAudioReadCallback( short[] buf, int sampnum );

		#endregion



		#region callbacks

		/// <summary>
		/// One stored handler per event; each setter overwrites the previous value rather than
		/// adding to it, and a null field means the matching callback only logs.
		/// </summary>
		static UnityAction isSpeechReady = null;
		static UnityAction isSpeecStart = null;
		static UnityAction isSpeecStop = null;

		static UnityAction isRecBegin = null;
		static UnityAction isRecEnd = null;

		static UnityAction< string, string > isLogOutput = null;
		static UnityAction< string, string > isErrorOutput = null;

		/// <summary>
		/// Receives samples already copied out of native memory, so the array belongs to the
		/// handler and can be kept after the callback returns.
		/// </summary>
		static UnityAction<short[]> isAdinCaptured = null;
        /// <summary>
        /// Invoked with words, phonemes and confidences; both string arrays carry one extra
        /// trailing slot, see ResultListPass1.
        /// </summary>
        static UnityAction<string[], string[], float[]> isResultListPass1 = null;
        static UnityAction<string[], string[], float[]> isResultListPass2 = null;

        static UnityAction<int> isAudioStandby = null;
         static UnityAction isAudioBegin = null;
        static UnityAction isAudioEnd = null;
       static UnityAction isAudioTerminate = null;
        /// <summary>
        /// While this is null, AudioRead reports zero samples read.
        /// </summary>
        static JuliusInterfaceAudioReadCallback isAudioRead = null;


		#endregion




		#region externs

		/// <summary>
		/// Entry point of the separate microphone plugin; Initialize calls it and ignores its
		/// return value.
		/// </summary>
		[DllImport( "MicControllerPlugin", CallingConvention = CallingConvention.Cdecl )]
		static extern int miccontroller_enable_agc();

		/// <summary>
		/// The hmm, htkconf and gshmm inputs travel as byte buffers, while hlist, dict and dfa
		/// inputs travel as strings, each beside a file name and a size; the final mic flag is
		/// marshalled as a one-byte bool (U1) instead of the default four-byte BOOL.
		/// </summary>
		[DllImport ("UnityJulius")]
		static extern int unityjulius_initialize (
			int argc,
			string[] argv,
			string hmmfilename,
			byte[] hmmdata,
			int hmmsize,
			string htkconffilename,
			byte[] htkconfdata,
			int htkconfsize,
			string hlistfilename,
			string hlistdata,
			int hlistsize,
			string gshmmfilename,
			byte[] gshmmdata,
			int gshmmsize,
			string dictfilename,
			string dictdata,
			int dictsize,
			string dfafilename,
			string dfadata,
			int dfasize,
			[MarshalAs( UnmanagedType.U1 )] bool mic
			);

		[DllImport ("UnityJulius")]
		static extern int unityjulius_release ();

		[DllImport ("UnityJulius")]
		static extern int unityjulius_start_recog ();

		[DllImport ("UnityJulius")]
		static extern int unityjulius_stop_recog ();

		[DllImport ("UnityJulius")]
		static extern int unityjulius_pause_recog ();

		[DllImport ("UnityJulius")]
		static extern int unityjulius_resume_recog ();

		/// <summary>
		/// add_grammar carries dictionary and dfa contents with their sizes, whereas change_grammer
		/// below passes only the grammar name and two file names.
		/// </summary>
		[DllImport ("UnityJulius")]
		static extern int unityjulius_add_grammar (
			string name,
			string dictfilename,
			string dictdata,
			int dictsize,
			string dfafilename,
			string dfadata,
			int dfasize
			);

		[DllImport ("UnityJulius")]
		static extern int unityjulius_change_grammer (
			string name,
			string dictfilename,
			string dfafilename
			);

		[DllImport ("UnityJulius")]
		static extern int unityjulius_delete_grammar (
			string name
			);

		[DllImport ("UnityJulius")]
		static extern int unityjulius_activate_grammar (
			string name
			);

		[DllImport ("UnityJulius")]
		static extern int unityjulius_deactivate_grammar (
			string name
			);

		[DllImport ("UnityJulius")]
		static extern int unityjulius_change_input_scaling_factor (
			float scale
			);

		[DllImport ("UnityJulius")]
		static extern int unityjulius_change_tailmargin (
			int time
			);

		[DllImport ("UnityJulius")]
		static extern int unityjulius_change_rejectlong (
			int time
			);

		/// <summary>
		/// Each registration function hands one function pointer to the native library; the
		/// delegate behind that pointer has to stay reachable for as long as the native side may
		/// call it, which Keep provides.
		/// </summary>
		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_event_speech_ready(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusEventCallback unityJuliusEventCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_event_speech_start(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusEventCallback unityJuliusEventCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_event_speech_stop(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusEventCallback unityJuliusEventCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_event_recog_begin(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusEventCallback unityJuliusEventCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_event_recog_end(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusEventCallback unityJuliusEventCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_event_pause(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusEventCallback unityJuliusEventCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_event_resume(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusEventCallback unityJuliusEventCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_event_pass1_begin(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusEventCallback unityJuliusEventCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_event_pass1_end(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusEventCallback unityJuliusEventCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_event_pass2_begin(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusEventCallback unityJuliusEventCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_event_pass2_end(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusEventCallback unityJuliusEventCallback
		);


		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_result(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusResultCallback unityJuliusEventCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_result_pass1(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusResultCallback unityJuliusEventCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_result_pass1_interim(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusResultCallback unityJuliusEventCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_result_phoneme_prob(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusResultPhonemeProbCallback unityJuliusEventCallback
		);


		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_result_str_list_pass1(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusResultStrListCallback unityJuliusEventCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_result_phoneme_list_pass1(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusResultPhonemeListCallback unityJuliusEventCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_result_confidence_list_pass1(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusResultConfidenceListCallback unityJuliusEventCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_result_str_list_pass2(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusResultStrListCallback unityJuliusEventCallback
		);


		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_result_phoneme_list_pass2(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusResultPhonemeListCallback unityJuliusEventCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_result_confidence_list_pass2(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusResultConfidenceListCallback unityJuliusEventCallback
		);



		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_recog_result_pass1(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusRecogResultCallback unityJuliusRecogResultCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_recog_result_pass2(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusRecogResultCallback unityJuliusRecogResultCallback
		);



		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_log(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusMessageCallback unityJuliusMessageCallback
		);

		[DllImport( "UnityJulius" )]
		static extern int unityjulius_regist_callback_error(
			[MarshalAs( UnmanagedType.FunctionPtr )] UnityJuliusMessageCallback unityJuliusMessageCallback
		);


		[DllImport("UnityJulius")]
		static extern int unityjulius_regist_adin_captured_callback(
			[MarshalAs(UnmanagedType.FunctionPtr)] UnityJuliusVoiceCallback unityJuliusVoiceCallback
		);

		[DllImport("UnityJulius")]
		static extern int unityjulius_regist_adin_triggered_callback(
			[MarshalAs(UnmanagedType.FunctionPtr)] UnityJuliusVoiceCallback unityJuliusVoiceCallback
		);

		#endregion






		// -------------- methods ---------------

		#region call externs

		// methods

		public static int Initialize (
			int argc,
			string[] args,
			string hmmfilename,
			byte[] hmmdata,
			int hmmsize,
			string htkconffilename,
			byte[] htkconfdata,
			int htkconfsize,
			string hlistfilename,
			string hlistdata,
			int hlistsize,
			string gshmmfilename,
			byte[] gshmmdata,
			int gshmmsize,
			string dictfilename,
			string dictdata,
			int dictsize,
			string dfafilename,
			string dfadata,
			int dfasize,
			bool mic
		){
            // Automatic gain control is switched on in the microphone plugin before the engine is
            // set up; its status is discarded, so only an exception, such as a failure to load
            // that plugin, would stop Initialize here.
            miccontroller_enable_agc();
            // The engine's status code is returned unchanged; interpreting it is left to the
            // caller.
            return
				unityjulius_initialize (
					argc,
					args,
					hmmfilename,
					hmmdata,
					hmmsize,
					htkconffilename,
					htkconfdata,
					htkconfsize,
					hlistfilename,
					hlistdata,
					hlistsize,
					gshmmfilename,
					gshmmdata,
					gshmmsize,
					dictfilename,
					dictdata,
					dictsize,
					dfafilename,
					dfadata,
					dfasize,
					mic
				);
		}

		public static int Release ()
		{
			return unityjulius_release ();
		}

		/// <summary>
		/// These iOS audio-session helpers do nothing here: each returns false without touching any
		/// session.
		/// </summary>
		public static bool iOSAudioActiveAudioSession(bool withAudioOutput){
			return false;
		}

		public static bool iOSAudioDeactiveAudioSession(){
			return false;
		}

		public static bool iOSAudioOtherAudioPlaying(){
			return false;
		}

		/// <summary>
		/// Start, stop, pause and resume forward directly to the engine and return its status; none
		/// of them checks that Initialize has run.
		/// </summary>
		public static int StartRecog ()
		{
			return unityjulius_start_recog ();
		}

		public static int StopRecog ()
		{
			return unityjulius_stop_recog ();
		}

		public static int PauseRecog ()
		{
			return unityjulius_pause_recog ();
		}

		public static int ResumeRecog ()
		{
			return unityjulius_resume_recog ();
		}

		/// <summary>
		/// The grammar wrappers pass every argument straight through; name is the key that later
		/// activate, deactivate, delete and change calls use to refer to the same grammar.
		/// </summary>
		public static int AddGrammar (
			string name,
			string dictfilename,
			string dictdata,
			int dictsize,
			string dfafilename,
			string dfadata,
			int dfasize
		){
			return
				unityjulius_add_grammar (
					name,
					dictfilename,
					dictdata,
					dictsize,
					dfafilename,
					dfadata,
					dfasize);
		}

		public static int ChangeGrammer (
			string name,
			string dictfilename,
			string dfafilename
		){
			return
				unityjulius_change_grammer (
					name,
					dictfilename,
					dfafilename
				);
		}

		public static int DeleteGrammar (
			string name
		){
			return
				unityjulius_delete_grammar (
					name
				);
		}

		public static int ActivateGrammar (
			string name
		){
			return
				unityjulius_activate_grammar (
					name
				);
		}

		public static int DeactivateGrammar (
			string name
		){
			return
				unityjulius_deactivate_grammar (
					name
				);
		}

		/// <summary>
		/// The scale value reaches the engine unchanged; its valid range is decided natively.
		/// </summary>
		public static int ChangeInputScalingFactor (
			float scale
		){
			return
				unityjulius_change_input_scaling_factor (
					scale
				);
		}

		public static int ChangeTailmargin (
			int time
		){
			return
				unityjulius_change_tailmargin (
					time
				);
		}

		public static int ChangeRejectLong (
			int time
		){
			return
				unityjulius_change_rejectlong (
					time
				);
		}

		// The native engine keeps the function pointers, so the delegates behind them are kept alive here.
		static readonly System.Collections.Generic.List<Delegate> keptCallbacks = new System.Collections.Generic.List<Delegate>();
		/// <summary>
		/// Adds the delegate to keptCallbacks and returns it, so each registration call can wrap
		/// its argument inline; calling CallbackRegist again appends a second set, and the earlier
		/// delegates also stay in the list.
		/// </summary>
		static T Keep<T>(T callback) where T : Delegate { keptCallbacks.Add(callback); return callback; }

		/// <summary>
		/// Registration does not read the handler fields, so handlers can be installed before or
		/// after this call; an exception from any native call ends the sequence at that point,
		/// leaving every later callback unregistered.
		/// </summary>
		public static void CallbackRegist(){
			try{
				// Writing Keep<T>(SpeechReady) converts the method group into a new delegate
				// instance, and it is that instance, not the method, that must stay alive for the
				// native pointer to remain valid.
				unityjulius_regist_callback_event_speech_ready(Keep<UnityJuliusEventCallback>(SpeechReady));
				unityjulius_regist_callback_event_speech_start(Keep<UnityJuliusEventCallback>(SpeechStart));
				unityjulius_regist_callback_event_speech_stop(Keep<UnityJuliusEventCallback>(SpeecStop));

				unityjulius_regist_callback_event_recog_begin(Keep<UnityJuliusEventCallback>(RecBegin));
				unityjulius_regist_callback_event_recog_end(Keep<UnityJuliusEventCallback>(RecEnd));

				unityjulius_regist_callback_event_pause(Keep<UnityJuliusEventCallback>(Pause));
				unityjulius_regist_callback_event_resume(Keep<UnityJuliusEventCallback>(Resume));

				unityjulius_regist_callback_event_pass1_begin(Keep<UnityJuliusEventCallback>(Pass1Begin));
				unityjulius_regist_callback_event_pass1_end(Keep<UnityJuliusEventCallback>(Pass1End));

				unityjulius_regist_callback_event_pass2_begin(Keep<UnityJuliusEventCallback>(Pass2Begin));
				unityjulius_regist_callback_event_pass2_end(Keep<UnityJuliusEventCallback>(Pass2End));


				unityjulius_regist_callback_result(Keep<UnityJuliusResultCallback>(CallbackResult));
				unityjulius_regist_callback_result_pass1(Keep<UnityJuliusResultCallback>(CallbackResultPass1));

				unityjulius_regist_callback_result_pass1_interim(Keep<UnityJuliusResultCallback>(CallbackResultPass1_interim));
				unityjulius_regist_callback_result_phoneme_prob(Keep<UnityJuliusResultPhonemeProbCallback>(CallbackResult_phoneme_prob));

				unityjulius_regist_callback_recog_result_pass1(Keep<UnityJuliusRecogResultCallback>(ResultListPass1));
				unityjulius_regist_callback_recog_result_pass2(Keep<UnityJuliusRecogResultCallback>(ResultListPass2));

				unityjulius_regist_callback_log(Keep<UnityJuliusMessageCallback>(LogOutput));
				unityjulius_regist_callback_error(Keep<UnityJuliusMessageCallback>(Error));


				// AdinCaptured is handed to the triggered-input registration, so isAdinCaptured is
				// fed from that native event.
				unityjulius_regist_adin_triggered_callback(Keep<UnityJuliusVoiceCallback>(AdinCaptured));

			}catch( Exception e ){
				// The exception message is logged with a prefix and the method returns normally,
				// so the caller gets no signal that registration stopped early.
				UnityEngine.Debug.Log( "コールバック設定のエラー：" + e.Message );
			}
		}

		#endregion



		// -------------- Callback delegate ---------------

		#region callback delegate

		public static void SetCallbackEventSpeechReady(
			UnityAction inSpeechReady
		){
			// Passing null here stops forwarding; SpeechReady then only logs.
			isSpeechReady = inSpeechReady;
		}

		public static void SetCallbackEventSpeechStart(
			UnityAction inSpeecStart
		){
			isSpeecStart = inSpeecStart;
		}

		public static void SetCallbackEventSpeechStop(
			UnityAction inSpeecStop
		){
			isSpeecStop = inSpeecStop;
		}

		public static void SetCallbackEventRecBegin(
			UnityAction inRecBegin
		){
			isRecBegin = inRecBegin;
		}

		public static void SetCallbackEventRecEnd(
			UnityAction inRecEnd
		){
			isRecEnd = inRecEnd;
		}


		public static void SetCallbackEventLogOutput(
			UnityAction<string , string> inLogOutput
		){
			isLogOutput = inLogOutput;
		}

		public static void SetCallbackEventErrorOutput(
			UnityAction<string, string> inErrorOutput
		){
			isErrorOutput = inErrorOutput;
		}

		public static void SetCallbackEventAdinCaptured(
			UnityAction<short[]> inAdinCaptured
		){
			// The handler receives a fresh array on each call.
			isAdinCaptured = inAdinCaptured;
		}

		public static void SetCallbackEventResultListPass1(
			UnityAction<string[],string[],float[]> inResultListPass1
		){
			isResultListPass1 = inResultListPass1;
		}

		public static void SetCallbackEventResultListPass2(
			UnityAction<string[],string[],float[]> inResultListPass2
		){
			isResultListPass2 = inResultListPass2;
		}

		public static void SetCallbackEventAudioStandby(
			UnityAction<int> inAudioStandby
		){
			isAudioStandby = inAudioStandby;
		}

		public static void SetCallbackEventAudioBegin(
			UnityAction inAudioBegin
		){
			isAudioBegin = inAudioBegin;
		}

		public static void SetCallbackEventAudioEnd(
			UnityAction inAudioEnd
		){
			isAudioEnd = inAudioEnd;
		}

		public static void SetCallbackEventAudioTerminate(
			UnityAction inAudioTerminate
		){
			isAudioTerminate = inAudioTerminate;
		}

		public static void SetCallbackEventAudioRead(
			JuliusInterfaceAudioReadCallback inAudioRead
		){
			// AudioRead uses this handler's return value as its copy length, so the value has to
			// stay between 0 and sampnum.
			isAudioRead = inAudioRead;
		}

		#endregion






		// -------------- Callback method ---------------

		#region callback method

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusEventCallback ) )]
		static void SpeechReady(){

			// MonoPInvokeCallback lets these static methods be called from native code under
			// ahead-of-time compilation; each event method logs its name and then invokes the
			// stored handler if one is set.
			UnityEngine.Debug.Log("SpeechReady");

			if( isSpeechReady != null ){
				isSpeechReady();
			}
		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusEventCallback ) )]
		static void SpeechStart(){
			UnityEngine.Debug.Log("SpeechStart");

			if( isSpeecStart != null ){
				isSpeecStart();
			}
		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusEventCallback ) )]
		static void SpeecStop(){

			UnityEngine.Debug.Log("SpeecStop");

			if( isSpeecStop != null ){
				isSpeecStop();
			}
		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusEventCallback ) )]
		static void RecBegin(){
			UnityEngine.Debug.Log("RecBegin");

			if( isRecBegin != null ){
				isRecBegin();
			}
		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusEventCallback ) )]
		static void RecEnd(){

			UnityEngine.Debug.Log("RecEnd");

			if( isRecEnd != null ){
				isRecEnd();
			}

		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusEventCallback ) )]
		static void Pause(){
			// Pause, resume and the pass begin and end events are only logged; there is no handler
			// field for them.
			UnityEngine.Debug.Log("Pause");
		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusEventCallback ) )]
		static void Resume(){
			UnityEngine.Debug.Log("Resume");
		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusEventCallback ) )]
		static void Pass1Begin(){
			UnityEngine.Debug.Log("Pass1Begin");
		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusEventCallback ) )]
		static void Pass1End(){
			UnityEngine.Debug.Log("Pass1End");
		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusEventCallback ) )]
		static void Pass2Begin(){
			UnityEngine.Debug.Log("Pass2Begin");
		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusEventCallback ) )]
		static void Pass2End(){
			UnityEngine.Debug.Log("Pass2End");
		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusResultCallback ) )]
		static void CallbackResult( string key, string msg ){
			// Text results are only logged, with key and message joined by colons, and are not
			// forwarded.
			UnityEngine.Debug.Log("callback_result:" + key +":" + msg );
		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusResultCallback ) )]
		static void CallbackResultPass1( string key, string msg ){
			UnityEngine.Debug.Log("callback_result_pass1:" + key +":" + msg );
		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusResultCallback ) )]
		static void CallbackResultPass1_interim( string key, string msg ){
			UnityEngine.Debug.Log("callback_result_pass1_interim:" + key +":" + msg );
		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusResultPhonemeProbCallback ) )]
		static void CallbackResult_phoneme_prob( IntPtr en_prob, IntPtr ja_prob, int num, float level_score ){

			// Both pointers are read with the same count num, so each native array has to hold at
			// least num floats; num 0 yields two empty arrays and only the summary line below is
			// logged.
			float [] prob_en = GetNativeArray<float>( en_prob , num );
			float [] prob_ja = GetNativeArray<float>( ja_prob , num );

			UnityEngine.Debug.Log("callback_result_pass1_phoneme_prob:" + num.ToString() + ":" + level_score.ToString() );


			// One log line per index pairs the two values; for example, i 2 prints the en and jp
			// probabilities stored at index 2.
			for( int i = 0 ; i < num ; i++ ){
				UnityEngine.Debug.Log("callback_result_pass1_phoneme_prob:" + i.ToString() + " en:" + prob_en[ i ].ToString() + " jp:" + prob_ja[ i ].ToString() );
			}

		}


		[AOT.MonoPInvokeCallback( typeof( UnityJuliusResultStrListCallback ) )]
		static void strListPass1( string[] result, int size, int num ){
			UnityEngine.Debug.Log("result_str_list_pass1 " + size.ToString() + " " + num.ToString() );
			for( int i = 0 ; i < result.Length ; i++ ){
				UnityEngine.Debug.Log("result_str_list_pass1 [" + i.ToString() + "]" + result[ i ] );
			}
		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusResultStrListCallback ) )]
		static void strListPass2( string[] result, int size, int num ){
			UnityEngine.Debug.Log("result_str_list_pass2 " + size.ToString() + " " + num.ToString() );
			for( int i = 0 ; i < result.Length ; i++ ){
				UnityEngine.Debug.Log("result_str_list_pass2 [" + i.ToString() + "]" + result[ i ] );
			}
		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusRecogResultCallback ) )]
		static void ResultListPass1( string[] strResult, string[] phonomeResult, IntPtr confidenceResult , int size ){
            
            // size is the count the marshaller used for both string arrays (SizeParamIndex = 3),
            // and it also sets how many confidences are read below.
            UnityEngine.Debug.Log( "ResultListPass1 size:" + size.ToString() );

            // count only numbers the log lines; it plays no part in the forwarded data.
            int count = 0;
            foreach ( string val in strResult )
            {
                UnityEngine.Debug.Log(" : " + count.ToString() + " : " + val);
                count++;
            }


            count = 0;
            foreach ( string val in phonomeResult )
            {
                UnityEngine.Debug.Log(" : " + count.ToString() + " : " + val);
                count++;
            }

            // Reads size floats from the native confidence buffer; unlike the string copies it
            // gets no extra slot. For example, size 3 gives string copies of length 4 with index 3
            // null and a confidence array of length 3.
            float[] confidence = GetNativeArray<float>( confidenceResult , size );
            // 文字列配列確保
            // 最終的にはACTION_END扱いの空白動作が最後に必要なので余分に(+ 1)確保しておく
            string [] strCopyResult = new string[ strResult.Length + 1 ];
            // Array.Copy fills only the first strResult.Length elements, so the extra slot keeps
            // its default value, null.
            Array.Copy( strResult , strCopyResult, strResult.Length );
            // 音素配列確保
            // 最終的にはACTION_END扱いの空白動作が最後に必要なので余分に(+ 1)確保しておく
            string [] phonomeCopyResult = new string[ phonomeResult.Length + 1 ];
            Array.Copy( phonomeResult , phonomeCopyResult, phonomeResult.Length );

            // The handler receives the extended copies, not the arrays the marshaller built.
            if (isResultListPass1 != null) {
                isResultListPass1(strCopyResult, phonomeCopyResult , confidence);
            }
          

		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusRecogResultCallback ) )]
		static void ResultListPass2( string[] strResult, string[] phonomeResult, IntPtr confidenceResult , int size ){
				// Same steps as ResultListPass1, with the result delivered to the pass-2 handler.
				UnityEngine.Debug.Log( "ResultListPass2 size:" + size.ToString() );

				int count = 0;
				foreach ( string val in strResult )
				{
					UnityEngine.Debug.Log(" : " + count.ToString() + " : " + val);
					count++;
				}


				count = 0;
				foreach ( string val in phonomeResult )
				{
					UnityEngine.Debug.Log(" : " + count.ToString() + " : " + val);
					count++;
				}

            // As in pass 1, the confidence array has size entries while each string copy has size
            // + 1.
            float[] confidence = GetNativeArray<float>( confidenceResult , size );

            // 文字列配列確保
            // 最終的にはACTION_END扱いの空白動作が最後に必要なので余分に(+ 1)確保しておく
            string [] strCopyResult = new string[ strResult.Length + 1 ];
            Array.Copy( strResult , strCopyResult, strResult.Length );
            // 音素配列確保
            // 最終的にはACTION_END扱いの空白動作が最後に必要なので余分に(+ 1)確保しておく
            string [] phonomeCopyResult = new string[ phonomeResult.Length + 1 ];
            Array.Copy( phonomeResult , phonomeCopyResult, phonomeResult.Length );

            if (isResultListPass2 != null) {
                isResultListPass2(strCopyResult, phonomeCopyResult , confidence);
            }
		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusMessageCallback ) )]
		static void LogOutput( string key, string message ){
			// Native log messages always reach the Unity console first and are then forwarded to
			// the handler, if any.
			UnityEngine.Debug.Log("LogOutput " + key + " " + message );
			if( isLogOutput != null ){
				isLogOutput( key, message );
			}
		}

		[AOT.MonoPInvokeCallback( typeof( UnityJuliusMessageCallback ) )]
		static void Error( string key, string message ){
			// Error messages go through Debug.Log, the same level as ordinary log lines, before
			// being forwarded.
			UnityEngine.Debug.Log("Error " + key + " " + message );

			if( isErrorOutput != null ){
				isErrorOutput( key, message );
			}

		}


		[AOT.MonoPInvokeCallback(typeof(UnityJuliusVoiceCallback))]
		static void AdinCaptured(IntPtr ptr, int num){
			// The samples are copied into managed memory during the callback, so the handler never
			// touches the native buffer; num 0 gives an empty array that is still passed on.
			short[] voices = GetNativeArray<short>(ptr,num);

			if (isAdinCaptured != null) {
				isAdinCaptured(voices);
			}
		}

		[AOT.MonoPInvokeCallback(typeof(UnityJuliusAudioStandbyCallback))]
		static bool AudioStandby(int sfreq){

			// The sample rate argument, sfreq, is passed straight to the handler, and the method
			// reports true whether or not a handler exists.
			UnityEngine.Debug.Log("AudioStandby");

			if( isAudioStandby != null ){
				isAudioStandby(sfreq);
			}
			return true;
		}

		[AOT.MonoPInvokeCallback(typeof(UnityJuliusAudioBeginCallback))]
		static bool AudioBegin(IntPtr args){
			UnityEngine.Debug.Log("AudioBegin");
			if( isAudioBegin != null ){
				isAudioBegin();
			}
			return true;
		}

		[AOT.MonoPInvokeCallback(typeof(UnityJuliusAudioEndCallback))]
		static bool AudioEnd(){
			UnityEngine.Debug.Log("AudioEnd");
			if( isAudioEnd != null ){
				isAudioEnd();
			}
			return true;
		}

		[AOT.MonoPInvokeCallback(typeof(UnityJuliusAudioTerminateCallback))]
		static bool AudioTerminate(){
			UnityEngine.Debug.Log("AudioTerminate");

			if( isAudioTerminate != null ){
				isAudioTerminate();
			}
			return true;
		}


		[AOT.MonoPInvokeCallback(typeof(UnityJuliusAudioReadCallback))]
		static int AudioRead( IntPtr buffer , int sampnum ){

			// readLength stays 0 when no handler is set, so nothing is copied and the native side
			// is told zero samples were read.
			int readLength = 0;
			// A new buffer sized to the requested sample count is allocated on every call.
			short[] buff = new short[sampnum];

			if( isAudioRead != null ){
				readLength = isAudioRead( buff , sampnum );
			}

			// Only the readLength shorts the handler reported are copied; for example, sampnum 320
			// and a return of 160 writes 160 shorts (320 bytes), leaving the rest of the native
			// buffer untouched, while a count above sampnum makes Marshal.Copy throw
			// ArgumentOutOfRangeException.
			System.Runtime.InteropServices.Marshal.Copy( buff , 0 , buffer , readLength );

			return readLength;
		}

		#endregion






		#region native array

		/// <summary>
		/// Copies length consecutive values of T out of unmanaged memory, reading one element with
		/// PtrToStructure and then advancing the pointer by Marshal.SizeOf(T). For example, three
		/// floats at address p are read from p, p + 4 and p + 8; a length of 0 returns an empty
		/// array without reading the pointer.
		/// </summary>
		private static T[] GetNativeArray<T>(IntPtr array,int length)
		{
			T[] objects=new T[length];
			int size=Marshal.SizeOf(typeof(T));

			// The pointer is advanced through ToInt32 in 32-bit processes and through ToInt64
			// otherwise, because converting a 64-bit address with ToInt32 can overflow.
			if(IntPtr.Size==4)
			{
				for(int i=0;i<objects.Length;i++)
				{
					objects[i]=(T)Marshal.PtrToStructure(array,typeof(T));
					array=new IntPtr(array.ToInt32()+size);
				}
			}
			else
			{
				for(int i=0;i<objects.Length;i++)
				{
					objects[i]=(T)Marshal.PtrToStructure(array,typeof(T));
					array=new IntPtr(array.ToInt64()+size);
				}
			}

			return objects;
		}

		private static string GetTimeStamp ()
		{
			DateTime t = DateTime.Now;
			return
				t.Day.ToString () + "d" + ":" +
				t.Hour.ToString () + "h" + ":" +
				t.Minute.ToString () + "m" + ":" +
				t.Second.ToString () + "s" + ":" +
				t.Millisecond.ToString () + "ms";
		}

		#endregion

	}

}

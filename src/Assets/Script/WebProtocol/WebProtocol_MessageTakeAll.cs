/// <summary>
/// Claims every mailbox reward of one kind at once. Request posts takeType as all_type with packet
/// 76. Ack_MessageTakeAll then adds the summed crystal, heart, key, gold, ancient relic and magic
/// powder amounts from reward_info to AccountInfo. Completed shows a popup for the two handled
/// heart errors; unlike single-message taking, handled codes keep their raw value in ErrorCode.
/// </summary>
public class WebProtocol_MessageTakeAll : WebProtocol
{
	private enum FailedReason
	{
		None,

		TodayHeartMax,
		HeartFull,
	}

	private FailedReason		Reason				= FailedReason.None;

	/// <summary>
	/// Sent unchanged as the all_type parameter to choose which rewards are claimed.
	/// </summary>
	public string takeType = null;


	// method

	protected override void Reset()
	{
		base.Reset();
	}


	override protected int Ack( bool bError , string result )
	{
		if( bError )
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed( result );

			return ErrorCode_CannotConnect;
		}

		// Codes 1092 and 899 set a Reason and are returned as they are; any other nonzero code
		// goes to Failed.
		ErrorCode = GetResultToJsonData( result , out JsonData_Ack );
		switch( ErrorCode )
		{
		case 0:
			Reason = FailedReason.None;
			break;
		case 1092:	// 오늘 하트 지급 횟수 초과!
			Reason = FailedReason.TodayHeartMax;
			break;
		case 899:	// 하트 보유 수 초과! - 더이상 하트를 획득할 수 없습니다.
			Reason = FailedReason.HeartFull;
			break;
		default:
			Failed( ErrorCode.ToString() );

			return ErrorCode;
		}

		return ErrorCode;
	}

	protected override void Completed( bool bError , string result )
	{
		base.Completed( bError , result );

		// Only the two heart reasons show a message; None shows nothing.
		switch( Reason )
		{
		case FailedReason.TodayHeartMax:	// 오늘 하트 지급 횟수 초과!
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm , Localization.Get( "ErrorTodayHeartCount" ) , null , null , null , null , UnityEngine.TextAlignment.Center , "Sound_Ui_lobby_button_click" );
			break;
		case FailedReason.HeartFull:	// 사용자의 하트가 최대치라 지급 할 수 없습니다.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm , Localization.Get( "ErrorFullHeartCount" ) , null , null , null , null , UnityEngine.TextAlignment.Center , "Sound_Ui_lobby_button_click" );
			break;
		}
	}

	public override bool Request( OnAckDelegate InOnSucceed=null , OnAckDelegate InOnFailed=null )
	{
		if( !base.Request( InOnSucceed , InOnFailed ) )
			return false;

		System.Collections.Generic.List<Parameter> parameters = new System.Collections.Generic.List<Parameter>();
		parameters.Add(new Parameter("packet_type", "76"));
		parameters.Add(new Parameter("all_type", takeType));

		StartCoroutine( httpPost( parameters , Ack_MessageTakeAll ) );

		return true;
	}

	void Ack_MessageTakeAll( bool bError , string result )
	{
		Ack( bError , result );

		// A handled heart error still ends with Succeed and leaves every balance unchanged.
		if( ErrorCode != 0 )
		{
			Succeed( result );
			return;
		}


		SimpleJSON.JSONNode temp = JsonData_Ack[ "reward_info" ];

		// Each string balance is parsed, increased by its amount and stored back; for example, Key
		// "4" with key_amount 2 becomes "6".
		Singleton<AccountInfo>.instance.Account.Gem = ( int.Parse( Singleton<AccountInfo>.instance.Account.Gem ) + temp[ "crystal_amount" ].AsInt ).ToString();
		Singleton<AccountInfo>.instance.Account.Heart = ( int.Parse( Singleton<AccountInfo>.instance.Account.Heart ) + temp[ "heart_amount" ].AsInt ).ToString();
		Singleton<AccountInfo>.instance.Account.Key = ( int.Parse( Singleton<AccountInfo>.instance.Account.Key ) + temp[ "key_amount" ].AsInt ).ToString();

		Singleton<AccountInfo>.instance.Account.Gold = ( int.Parse( Singleton<AccountInfo>.instance.Account.Gold ) + temp[ "gold_amount" ].AsInt ).ToString();
		// Relic counts are plain integers and are added directly.
		Singleton<AccountInfo>.instance.Account.Relic_Ancient_Num = ( Singleton<AccountInfo>.instance.Account.Relic_Ancient_Num + temp[ "anc_amount" ].AsInt );
		Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num = ( Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num + temp[ "magic_amount" ].AsInt );

		Succeed( result );
	}
}

/*
 * Holds achievement identifiers as compile-time string constants in one static class, so other
 * code can refer to each achievement by a C# name instead of a literal. Every value has the same
 * shape: the field name with its achievement_ prefix replaced by ACHIEVEMENT_ID_ and the rest
 * uppercased, for example achievement_first_step becomes ACHIEVEMENT_ID_FIRST_STEP. Because these
 * are const fields, their values are copied into each assembly that uses them when it is compiled,
 * so a changed value reaches that code only after it is rebuilt.
 */
namespace com.Red.MatchO
{
	/// <summary>
	/// Static and made only of constants, so it has no instances, no state and no initialization
	/// order to keep.
	/// </summary>
	public static class GPGSIds
	{
		/// <summary>
		/// Fields follow no numeric or alphabetical order; callers reach them by name, so
		/// reordering or adding fields changes nothing at run time. Numbered pie_N_complete
		/// constants exist only for 2 to 5, 8 to 11 and 14 to 20.
		/// </summary>
		public const string achievement_pie_4_complete = "ACHIEVEMENT_ID_PIE_4_COMPLETE";
		public const string achievement_pie_10_complete = "ACHIEVEMENT_ID_PIE_10_COMPLETE";
		public const string achievement_half_dozen_pies = "ACHIEVEMENT_ID_HALF_DOZEN_PIES";
		public const string achievement_pie_8_complete = "ACHIEVEMENT_ID_PIE_8_COMPLETE";
		public const string achievement_pie_11_complete = "ACHIEVEMENT_ID_PIE_11_COMPLETE";
		public const string achievement_flower_child = "ACHIEVEMENT_ID_FLOWER_CHILD";
		public const string achievement_pie_3_complete = "ACHIEVEMENT_ID_PIE_3_COMPLETE";
		public const string achievement_overkill = "ACHIEVEMENT_ID_OVERKILL";
		/// <summary>
		/// Unlike the fields around it, this pie constant carries no number.
		/// </summary>
		public const string achievement_pie_complete = "ACHIEVEMENT_ID_PIE_COMPLETE";
		public const string achievement_pie_20_complete = "ACHIEVEMENT_ID_PIE_20_COMPLETE";
		public const string achievement_jack_frost = "ACHIEVEMENT_ID_JACK_FROST";
		public const string achievement_now_its_social = "ACHIEVEMENT_ID_NOW_ITS_SOCIAL";
		public const string achievement_ice_queen = "ACHIEVEMENT_ID_ICE_QUEEN";
		public const string achievement_pie_17_complete = "ACHIEVEMENT_ID_PIE_17_COMPLETE";
		public const string achievement_vacationer = "ACHIEVEMENT_ID_VACATIONER";
		public const string achievement_wild_child = "ACHIEVEMENT_ID_WILD_CHILD";
		public const string achievement_thats_a_dozen = "ACHIEVEMENT_ID_THATS_A_DOZEN";
		public const string achievement_a_bakers_dozen = "ACHIEVEMENT_ID_A_BAKERS_DOZEN";
		public const string achievement_pie_2_complete = "ACHIEVEMENT_ID_PIE_2_COMPLETE";
		public const string achievement_pie_19_complete = "ACHIEVEMENT_ID_PIE_19_COMPLETE";
		public const string achievement_reach_for_the_sky = "ACHIEVEMENT_ID_REACH_FOR_THE_SKY";
		public const string achievement_consistent_gardener = "ACHIEVEMENT_ID_CONSISTENT_GARDENER";
		public const string achievement_pie_16_complete = "ACHIEVEMENT_ID_PIE_16_COMPLETE";
		public const string achievement_no_stone_unturned = "ACHIEVEMENT_ID_NO_STONE_UNTURNED";
		public const string achievement_reach_for_the_moon = "ACHIEVEMENT_ID_REACH_FOR_THE_MOON";
		public const string achievement_water_water_everywhere = "ACHIEVEMENT_ID_WATER_WATER_EVERYWHERE";
		public const string achievement_weed_wacker = "ACHIEVEMENT_ID_WEED_WACKER";
		public const string achievement_pie_15_complete = "ACHIEVEMENT_ID_PIE_15_COMPLETE";
		public const string achievement_first_step = "ACHIEVEMENT_ID_FIRST_STEP";
		public const string achievement_pie_5_complete = "ACHIEVEMENT_ID_PIE_5_COMPLETE";
		public const string achievement_that_was_easy = "ACHIEVEMENT_ID_THAT_WAS_EASY";
		public const string achievement_ready_for_winter = "ACHIEVEMENT_ID_READY_FOR_WINTER";
		public const string achievement_quote_master = "ACHIEVEMENT_ID_QUOTE_MASTER";
		public const string achievement_quote_sharer = "ACHIEVEMENT_ID_QUOTE_SHARER";
		public const string achievement_frequent_flyer = "ACHIEVEMENT_ID_FREQUENT_FLYER";
		public const string achievement_words_of_wisdom = "ACHIEVEMENT_ID_WORDS_OF_WISDOM";
		public const string achievement_reach_for_the_stars = "ACHIEVEMENT_ID_REACH_FOR_THE_STARS";
		public const string achievement_your_a_star = "ACHIEVEMENT_ID_YOUR_A_STAR";
		public const string achievement_pie_14_complete = "ACHIEVEMENT_ID_PIE_14_COMPLETE";
		public const string achievement_pie_9_complete = "ACHIEVEMENT_ID_PIE_9_COMPLETE";
		public const string achievement_pie_18_complete = "ACHIEVEMENT_ID_PIE_18_COMPLETE";
		public const string achievement_read_between_the_lines = "ACHIEVEMENT_ID_READ_BETWEEN_THE_LINES";
		/// <summary>
		/// Puts the count before the noun, so this name does not match the pie_N_complete shape
		/// used by the other numbered pie fields.
		/// </summary>
		public const string achievement_complete_7_pies = "ACHIEVEMENT_ID_COMPLETE_7_PIES";
	}
}

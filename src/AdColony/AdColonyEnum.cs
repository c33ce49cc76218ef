namespace AdColony
{
	/// <summary>
	/// 학력 정보를 나타내는 enum 입니다.
	/// </summary>
	public enum AdMetadataEducationLevelType{
	    /// <summary>
	    /// Unknown is 0, the default value.
	    /// </summary>
	    Unknown,
	    GradeSchool,
	    SomeHighSchool,
	    HighSchool,
	    SomeCollege,
	    AssociateDegree,
	    BachelorDegree,
	    GraduateDegree
	};
	
	/// <summary>
	/// 성별 정보를 나타내는 enum 입니다.
	/// </summary>
	public enum AdMetadataGenderType{
	    /// <summary>
	    /// Unknown is 0, so an unset value means unknown.
	    /// </summary>
	    Unknown,
	    Male,
		Female
	};
}

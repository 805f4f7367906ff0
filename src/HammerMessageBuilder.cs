using System;
using System.IO;
using System.Collections;
using System.Globalization;

using Syrofen.Support.Support;
using Syrofen.Support.User;
using Syrofen.Support.Units;
using Syrofen.Support.Support.Diagnostics;
using Syrofen.Calculations.Support;
using Syrofen.Idaho.HAMMER.Integration;
using Syrofen.Idaho.HAMMER.Integration.Support;
using Syrofen.Domain;

namespace Syrofen.Calculations.Hammer.Domain
{
	/// <summary>
	/// Describes how to build a user notification given an error from HAMMER EXE engine.  
	/// Also, how to get instructions on how to build a user notification from a text file.
	/// </summary>
	public class HammerMessageBuilder
    {
        #region Private Members
        /// <summary>
        /// Kept to look up element labels when building message arguments.
        /// </summary>
        private IDomainDataSet m_DomainDataSet;
		/// <summary>
		/// May be null; when it is, element tokens in engine messages are parsed directly as
		/// element IDs instead of being translated from engine indices.
		/// </summary>
		private HammerIndexToIDManager m_HammerIndexToElementIdManager;
		private UnitOptions m_UnitOptions;
        #endregion

		#region Construction & Destruction
		/// <summary>
		/// Constructor for Hammer 
		/// </summary>
		/// <param name="indexToIdManager">If valid, this manager will be used to convert HammerID to SupportID.</param>
		/// <param name="unitSystemType">Describes the unit system HAMMER was working in.</param>
		public HammerMessageBuilder(IDomainDataSet domainDataSet, HammerIndexToIDManager indexToIdManager, UnitType unitSystemType)
        {
            m_DomainDataSet = domainDataSet;
			m_HammerIndexToElementIdManager = indexToIdManager;
			// The factor of 1.0 means unit options follow the engine's unit system without extra
			// scaling.
			m_UnitOptions = new UnitOptions(unitSystemType,1.0);
        }

		#endregion

		#region Public Methods

		/// <summary>
		/// Reads the message codes and builds user notifications
		/// </summary>
		/// <param name="engineInput">Engine for given alternative.</param>
		/// <param name="errCodeFilename">File to read for notification</param>
		/// <param name="userNotificationList">List to add to as messages are created.</param>
		public void BuildUserNotificationsFromEngineOutput(INumericalEngineInput engineInput, string errCodeFilename, ArrayList userNotificationList)
		{
			// A missing message file produces no notifications and no error.
			if (File.Exists(errCodeFilename))
			{
				using (StreamReader stream = new StreamReader(errCodeFilename))
				{
					string line = stream.ReadLine();
					while (line != null)
					{
						//parse into code and message data
						string[] messageTokens = line.Split(new char[] { ',' });
						// Each line is one message; its first comma-separated token is the code,
						// for example "W2258", and the remaining tokens are substitution values.
						IUserNotification[] msgs = BuildUserNotification(engineInput, messageTokens);

						if (msgs != null)
						{
							userNotificationList.AddRange(msgs);
						}
						line = stream.ReadLine();
					}
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Takes the error code in messageTokens[0][1..5] and builds a user notification on the base engine.
		/// </summary>
		private IUserNotification[] BuildUserNotification(INumericalEngineInput engineInput, string[] messageTokens)
		{
			// A code token needs at least a type letter and one digit, so blank or one-character
			// lines are skipped.
			if (messageTokens == null || messageTokens.Length < 1 || messageTokens[0].Length < 2)
			{
				return null;
			}

			IUserNotification[] userNotifications = null;

			//Trim the tokens
			for (int i = 0; i < messageTokens.Length; i++)
			{
				// Tokens are trimmed so that spaces after commas do not break the integer parses
				// below.
				messageTokens[i] = messageTokens[i].Trim();
			}

			//Get the error code
			string tempString = messageTokens[0].Substring(1, messageTokens[0].Length - 1);
			// The letter is dropped and the rest parsed, so "E0529" gives 529. A non-numeric
			// remainder throws FormatException and stops reading the rest of the file.
			int errCode = int.Parse(tempString, CultureInfo.InvariantCulture);

			//Build the Notification
			if (messageTokens[0].IndexOf("E") == 0)
			{
                userNotifications = CreateErrorNotification(engineInput, messageTokens, errCode); 
			}
			else if (messageTokens[0].IndexOf("W") == 0)
			{
				userNotifications = CreateWarningNotification(engineInput, messageTokens, errCode);
			}
			else if (messageTokens[0].IndexOf("I") == 0)
			{
				userNotifications = CreateInformationalNotification(engineInput, messageTokens, errCode); 
			}

			return userNotifications;
		}

		#region Error Notifications

		/// <summary>
		/// Contains engine error messages mapped from nondomain to domain.
		/// </summary>
		/// <param name="messageTokens">Token 0 is the message code</param>
		private IUserNotification[] CreateErrorNotification(INumericalEngineInput engineInput, string[] messageTokens, int errCode)
		{
			IUserNotification[] userNotifications = null;
			// Engine codes map to message keys by a fixed offset; for example, E529 becomes key
			// 45529. The same offset is used for warnings and information, so codes shared across
			// types map to the same key.
			int userResultsMessageKey = errCode + 45000;
			//ID of element 
			int elementId, timeStep;
            // Messages not tied to one element are attached to the active scenario's ID.
            int activeScenarioId = engineInput.ActiveScenario;

			switch (errCode)
			{
				#region Messages with no arguments
				//Error Code whole scenario
				case 41:			//Hammer_E041=Bad pipe/node setup at end of iteration $
				case 42:			//Hammer_E042=Bad pipe/node setup at end of iteration $
				case 43:			//Hammer_E043=Bad pipe/node setup at end of iteration $
				case 44:			//Hammer_E044=Bad pipe/node setup at end of iteration $
				case 519:			//Hammer_E519=$ INCOMPATIBLE DESCRIPTIONS FOR PIPES $ AND $ $.
				case 528:			//Hammer_E528=$ IS DEAD-ENDED AND HAS ENTRANCE AND EXIT LOSS COEFFICIENTS.
				case 530:			//Hammer_E530=$ IS DEAD-ENDED AND HAS JUNCTION INFORMATION.
				case 560:			//Hammer_E560=Water controlled valve recalculation $ (opposite direction) $
				case 580:			// Hammer_E580=Recalculate transfer function.
				case 599:			//Hammer_E599=Could not complete calculation.
				case 600:			//Hammer_E600=Could not complete calculation.
				case 601:			//Hammer_E601=Transfer function calculation unsuccessful.
				case 4202:          //Hammer_E4202=Transfer Function data for pump $ is incomplete.
				case 4586:          //Hammer_E4586=Not all elements in pipe system have moods properly assigned.
					userNotifications = engineInput.CreateErrorUserNotification(activeScenarioId, (MessageKeys)userResultsMessageKey, userResultsMessageKey);
					break;
				#endregion

				#region Elements with Time
				case 529:			//Hammer_E529=at time $. Element $, velocity = $ has transient magnitude greater than 1000 cfs.
				case 534:			//Hammer_E534=at time $. Element $, velocity = $ has transient magnitude greater than 200 ft/s.
				case 646:			//Hammer_E646=TIME = $. THE PRESSURE IN THE VALVE HAS EXCEEDED 100 ATM FOR SPECIAL WALL VALVE $.
				case 924:			//Hammer_E924=at time $. Element $, cycle frequency of $ Hz exceeds recalculation limit.
				case 926:			//Hammer_E926=at time $. Element $, cycle frequency of $ Hz exceeds recalculation limit.
				case 928:			//Hammer_E928=at time $. Element $, cycle frequency of $ Hz exceeds recalculation limit.
				case 932:			//Hammer_E932=at time $. Element $, cycle frequency of $ Hz exceeds recalculation limit.
				case 1023:			//Hammer_E1023=TIME = $. THE PRESSURE IN ELEMENT $ IS INCREASING BEFORE THE CHECK VALVE CLOSES.
				case 1062:			//Hammer_E1062=at time $. Element $, gas displacement midway between nodes from $ to $.
				case 1066:			//Hammer_E1066=at time $. Element $, midway gas displacement is at boundary between nodes of $ and $.
				case 1068:			//Hammer_E1068=at time $. Element $, midway gas displacement at boundary between nodes of $ and $.
				case 1074:			//Hammer_E1074=at time $. Element $, gas displacement midway between nodes from $ to $.
				case 1076:			//Hammer_E1076=at time $. Element $, gas displacement midway between nodes from $ to $.
				case 1202:			//Hammer_E1202=at time $. Element $, column separation at time $.
				case 1204:			//Hammer_E1204=at time $. Element $, maximum transient head has occurred at node $.
				case 1206:			//Hammer_E1206=at time $. Element $, minimum transient head has occurred at node $.
				case 1207:			//Hammer_E1207=at time $. Element $, minimum transient head has occurred at node $.
				{
					string elementToken = messageTokens[1];
					// An element token such as "12:3" keeps only the part before the colon. In
					// index translation mode a leading "2" is added so ExtractElementID reads it
					// as a pipe; for example, "12:3" becomes "212".
					if (elementToken.IndexOf(":") >= 0)
					{
						string[] elementTokenParts = elementToken.Split(new char[] { ':' });
						elementToken = elementTokenParts[0];
						if (IndexToIdManager != null)
						{
							//prefix the pipe type
							elementToken = elementToken.Insert(0, "2");
						}
					}
					elementId = ExtractElementID(elementToken);
					// The time step token must be an integer; a decimal time string here throws
					// FormatException.
					timeStep = int.Parse(messageTokens[2], CultureInfo.InvariantCulture);
					userNotifications = engineInput.CreateErrorUserNotificationForTimeStep(elementId, timeStep, (MessageKeys)userResultsMessageKey, userResultsMessageKey);
					break;
				}
				#endregion

				#region Elements Only
				case 589:			//Hammer_E589=$ CAN NOT BE SUPPORTED.
				case 641:			//Hammer_E641=$ FOR FRICTION DETERMINATION.
				{
					elementId = ExtractElementID(messageTokens[1]);
					userNotifications = engineInput.CreateErrorUserNotification(elementId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
						new object[] { messageTokens[2] }, new Unit[] { Unit.None });
					break;
				}

				case 514:			//Hammer_E514=SLEEVE VALVE $ CONTAINS UNRECOGNIZABLE OPERATION.
				case 526:
				case 582:
				case 1208:
				{
					// These codes pass the raw element text through as the message argument and
					// attach the message to the scenario, not to an element.
					userNotifications = engineInput.CreateErrorUserNotification(activeScenarioId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
						new object[] { messageTokens[1] }, new Unit[] { Unit.None });
					break;
				}
				#endregion

				#region Expanded elements with time
				case 522:			//Hammer_E522=TIME $. SURGE VALUE FOR PUMP $ AT $ $  IS TOO LOW. CANNOT HANDLE NEGTIVE SURGE
				case 523:			//Hammer_E523=TIME $. $ MODIFIED BY CLOSING DOWN FOR PUMP $..
				case 527:			//Hammer_E527=TIME $. $ $ FOR PUMP $ APPROACHES $ WHICH IS BELLOW SYSTEM NPSH AVAILABLE $..
				case 609:			//Hammer_E609=TIME $. ''RELIEF%j' PUMP $ WHEEL SPEED DECREASE $ RPM WHICH WILL RESULT IN CAVITATION AND VALUE OF U($ EXCEEDS U(S)     Suggest choose RPM with accurate HO($)   $
				{
					elementId	= ExtractElementID(messageTokens[1]);
					timeStep	= int.Parse(messageTokens[2], CultureInfo.InvariantCulture);
					userNotifications = engineInput.CreateErrorUserNotificationForTimeStep(elementId, timeStep, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
						new object[] { messageTokens[3] }, new Unit[] { Unit.None });
					break;
				}
				#endregion

				#region Multiple Substitution Parameters
				case 510:			//Hammer_E510=TIME $ MODAL DISSOCIATION FAILED IN PITERS FOR PIPE $ AND CONSTATES $                 $
				{
					userNotifications = engineInput.CreateErrorUserNotification(activeScenarioId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
						new object[] { messageTokens[1], messageTokens[2], messageTokens[3] },
						new Unit[] { Unit.None, Unit.None, Unit.None });
					break;
				}

				case 520:			//Hammer_E520,Hammer ElementList=AV23 H5.93		TIME = 1.47420. THE > FOR ELEMENT $ WAS STOPPED BY CLOSING DOWN.		$
				{
					// Token 1 holds the element list and the time separated by a space; for
					// example, "AV23 1.47" gives element "AV23" and time "1.47".
					string[] substringsUsed = messageTokens[1].Split(' '); //elem list, then time
					elementId = ExtractElementID(substringsUsed[0]);
					userNotifications = engineInput.CreateErrorUserNotification(elementId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
						new object[] { GetDomainElementLabel(elementId), substringsUsed[1] },
						new Unit[] { Unit.None, Unit.None });
					break;
				}

				case 532:			//Hammer_E532,Time=$\tCAVITATION AT $\tFOR PUMP $;		$
				{
					//Leave the Element Name and Time in the message.
					userNotifications = engineInput.CreateErrorUserNotification(activeScenarioId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
						new object[] { messageTokens[1], messageTokens[2] },
						new Unit[] { Unit.None, Unit.None });
					break;
				}

				case 536:			//Hammer_E536,Time $,IF SET $. PRESSURE($) AND VELOCITY($) ARE TOO LOW WHICH RESULTS IN
				{
					//Leave Time and Time Step(NEXT HIGHER TIME STEP) Un-Translated
					elementId	= ExtractElementID(messageTokens[1]);
					timeStep	= int.Parse(messageTokens[2], CultureInfo.InvariantCulture);
					// Tokens 3 and 4 are shown untranslated, as the comment above notes.
					userNotifications = engineInput.CreateErrorUserNotificationForTimeStep(elementId, timeStep, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
						new object[] { messageTokens[3], messageTokens[4] },
						new Unit[] { Unit.None, Unit.None });
					break;
				}

				case 531:			//Hammer_E531,TIME OF CAVITATION IN $ FOR $                     $.
				{
					userNotifications = engineInput.CreateErrorUserNotification(activeScenarioId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
						new object[] { messageTokens[1], messageTokens[2] },
						new Unit[] { Unit.None, Unit.None });
					break;
				}
				#endregion

				#region Messages With Time
				case 539:			//Hammer_E539,Message: $TIME $Computation stopped.{Line 2: $	FileIndependent
				{
					// Token 1 is the time step itself; there is no element token for this code.
					timeStep = int.Parse(messageTokens[1], CultureInfo.InvariantCulture);
					userNotifications = engineInput.CreateErrorUserNotificationForTimeStep(activeScenarioId, timeStep, (MessageKeys)userResultsMessageKey, userResultsMessageKey);
					break;
				}
				#endregion

				default:			//Hammer_E000=Message: $
					//Unknown / Unsupported Element Message Keys
					elementId = ExtractElementID(messageTokens[1]);
					userNotifications = engineInput.CreateErrorUserNotification(elementId, (MessageKeys)userResultsMessageKey, userResultsMessageKey);
					break;
			}
			return userNotifications;
		}
		#endregion

		#region Warning Notifications

		/// <summary>
		/// Contains engine error messages mapped from nondomain to domain.
		/// </summary>
		/// <param name="messageTokens">Token 0 is the message code</param>
		private IUserNotification[] CreateWarningNotification(INumericalEngineInput engineInput, string[] messageTokens, int errCode)
		{
			IUserNotification[] userNotifications = null;
			int userResultsMessageKey = errCode + 45000;
			int elementId, timeStep;
            int activeScenarioId = engineInput.ActiveScenario;

            switch (errCode)
            {

                case 2202: //Hammer_W002202=Step change in wave speed for pipe $ is conservative.
                case 2215: //Hammer_W002215=Analysis may be performed using effectively a reflective transient model.
                case 2250: //Hammer_W002250=Recalculation for check valve $ resulting from the above condition.
                case 2260: //Hammer_W002260=Pipe $ has an interior pressure loss coefficient.
                case 2265: //Hammer_W002265=Pipe $ has interior pressure loss coefficient but no active flow regime.  Loss will not be accounted for.
                case 2269: //Hammer_W002269=Above check valve recalculation for pump $ is with respect to the downstream side.
                case 2293: //Hammer_W002293=Pipe $ has an interior pressure loss coefficient.  Loss will not be accounted for.
                // Code 4586 appears among both the errors and the warnings; the letter prefix
                // decides which branch handles it.
                case 4586: //Hammer_W004586=Not all elements in pipe system have moods properly assigned.
                case 4587: //Hammer_W004587=No elements in system match currently selected transient analysis state.

                    // Messages such as 2215 and 4587 still require an element token in position 1.
                    elementId = ExtractElementID(messageTokens[1]);
                    userNotifications = engineInput.CreateWarningUserNotification(elementId, (MessageKeys)userResultsMessageKey, userResultsMessageKey);
                    break;

                    #region Multiple Element Types with Time
                case 2206: //Hammer_W002206=At Time $. $ FOR PIPE $ HAS PRESSURE IN EXCESS OF $ ATM.
                case 2207: //Hammer_W002207=At Time $. $ FOR PIPE $ HAS PRESSURE LESS THAN -$ ATM.
                case 2228: //Hammer_W002228=TIME $.  DISTANCE OF VAPOR PIPE ON WATER COLUMN INSIDE A PIPE IS LARGER THAN 200 FT. IN PIPE $.
                case 2233: //Hammer_W002233=TIME $.  DISTANCE OF VAPOR PIPE ON WATER COLUMN INSIDE CENTER OF CHECK VALVE $ IS LARGER THAN 200 FT.   
                case 2249: //Hammer_W002249=At Time $. Wave speed for pipe $ is -$ ft/s which is negative.
                case 2257: //Hammer_W002257=Time $. Interior head loss reversal in pipe $; loss will not be accounted for.
                case 2258: //Hammer_W002258=At Time $. Flow has stopped in pipe $.
                case 2259: //Hammer_W002259=At time $. Flow in pipe $ has started from dead stop.
                case 2281: //Hammer_W002281=Second order equations run for local element $ at time step $.
                case 3116: //Hammer_W003116=Negative mass error in TM computation for time $ and pipe $.
                    elementId = ExtractElementID(messageTokens[1]); //can be a node or a pipe
                    timeStep = int.Parse(messageTokens[2], CultureInfo.InvariantCulture);
                    userNotifications = engineInput.CreateWarningUserNotificationForTimeStep(elementId, timeStep, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
                        new object[] { timeStep }, new Unit[] { Unit.None });
                    break;
                #endregion

                #region Nodes Only
                case 2253: //Hammer_W002253=Unrecognized node description string in node $.  Examine data and respecify.
                case 2271: //Hammer_W002271=Choosing Interpolation Method = $ for pump $.
                case 2299: //Hammer_W002299=Second-order connectivity error at node $.
                    elementId = ExtractElementID(messageTokens[1]);
                    userNotifications = engineInput.CreateWarningUserNotification(elementId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
                        new object[] { messageTokens[2] }, new Unit[] { Unit.None });
                    break;

                case 2231: //Hammer_W002231=Above transient pressure check for boundaries of dead-ended pipe $ in pipe system $.
                case 2286: //Hammer_W002286=No transient calculation for local element $.
                    elementId = ExtractElementID(messageTokens[1]);
                    userNotifications = engineInput.CreateWarningUserNotification(elementId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
                        new object[] { elementId }, new Unit[] { Unit.None });
                    break;
                #endregion

                case 3112: //Hammer_W003112=Necessary to temporarily coordinate parameters for pumps $ $ $ $ $ $ $ $.
                    //For the tag we need to adjust the customer input to be separated by spaces, and insert '' around each pump element
                    string[] elementsForMessageParsed = messageTokens[1].Split(' ');
                    // Builds a space-separated list of element labels, keeping the words "and" and
                    // "others." as written. The result starts with a space; for example, "1'4' and
                    // 1'7'" becomes " L4 and L7" where L4 and L7 are labels.
                    string elementListForMessageStr = "";
                    for (int i = 0; i < elementsForMessageParsed.Length; i++)
                    {
                        if (elementsForMessageParsed[i] == "and" ||
                            elementsForMessageParsed[i] == "others.")
                        {
                            elementListForMessageStr += " " + elementsForMessageParsed[i];
                            continue;
                        }
                        elementId = ExtractElementID(elementsForMessageParsed[i]);
                        elementListForMessageStr += " " + GetSupportElementLabel(elementId);
                    }
                    userNotifications = engineInput.CreateWarningUserNotification(activeScenarioId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
                        new object[] { elementListForMessageStr }, new Unit[] { Unit.None });
                    break;

                    #region Unsorted

                case 2130: // Hammer_W002130=Pipe $ reference to element $ should not have a leading ':'.
                    {
                        int pipeElementId = ExtractElementID(messageTokens[1]);
                        userNotifications = engineInput.CreateWarningUserNotification(activeScenarioId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
                            new object[] { GetSupportElementLabel(pipeElementId), messageTokens[2] },
                            new Unit[] { Unit.None, Unit.None });
                        break;
                    }

                    case 2205: //Hammer_W002205=TIME 0.000. Pipe crosses transmission line at $ ft for pipe $.
                    {
                        elementId = ExtractElementID(messageTokens[1]);
                        // Parsed with the invariant culture because the engine writes a dot as the
                        // decimal separator. Tagged with the length unit so that it is shown in
                        // the user's unit system.
                        double crossingDistance = double.Parse(messageTokens[2], CultureInfo.InvariantCulture);
                        userNotifications = engineInput.CreateWarningUserNotification(elementId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
                            new object[] { crossingDistance }, new Unit[] { UnitOptions.LengthUnit });
                        break;
                    }
                case 2217: //Hammer_W002217=Pipe $ reference to element $ is not valid.
                    {
                        userNotifications = engineInput.CreateWarningUserNotification(activeScenarioId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
                            new object[] { messageTokens[1], messageTokens[2] },
                            new Unit[] { Unit.None, Unit.None });
                        break;
                    }
                case 2227: // Hammer_W002227=At $TIME $, $ COOLING WATER VELOCITY IS LARGER THAN 1200FT/MIN FOR PUMP $.
                    {
                        elementId = ExtractElementID(messageTokens[1]);
                        timeStep = int.Parse(messageTokens[2], CultureInfo.InvariantCulture);
                        // Token 3 must be an integer here; a decimal value throws FormatException.
                        int foo = int.Parse(messageTokens[3], CultureInfo.InvariantCulture);
                        userNotifications = engineInput.CreateWarningUserNotificationForTimeStep(elementId, timeStep, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
                            new object[] { foo }, new Unit[] { Unit.None });
                        break;
                    }
            		case 2283: // Hammer_W002283=TIME $, $ COOLING WATER PRESSURE AT THE INLET ($) EXCEEDS LIMIT FOR PUMP $.
                    {
                        elementId = ExtractElementID(messageTokens[1]);
                        timeStep = int.Parse(messageTokens[2], CultureInfo.InvariantCulture);
                        userNotifications = engineInput.CreateWarningUserNotificationForTimeStep(elementId, timeStep, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
                            new object[] { messageTokens[3], messageTokens[4] },
                            new Unit[] { Unit.None, Unit.None });
                        break;
                    }
					case 2315:
					// Hammer_W002315=At time $. In pipe $, the vapor pocket has moved onto pipe $.
					{
						elementId = ExtractElementID(messageTokens[1]);
						timeStep = int.Parse(messageTokens[2], CultureInfo.InvariantCulture);
						int secondElementId = ExtractElementID(messageTokens[3]);
						userNotifications = engineInput.CreateWarningUserNotificationForTimeStep(elementId, timeStep, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
							new object[] { GetDomainElementLabel(secondElementId) }, new Unit[] { Unit.None });
						break;
					}
					case 3113:
					{
						elementId = ExtractElementID(messageTokens[1]);
						userNotifications = engineInput.CreateWarningUserNotification(elementId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
							new object[] { messageTokens[2], messageTokens[3] },
							new Unit[] { UnitOptions.VolumeUnit, UnitOptions.VolumeUnit });
						break;
					}
					case 3115:
					{
						double firstTime = double.Parse(messageTokens[1], CultureInfo.InvariantCulture);
						double secondTime = double.Parse(messageTokens[2], CultureInfo.InvariantCulture);
						// This code is attached to ID 0, not to the active scenario or an element.
						userNotifications = engineInput.CreateWarningUserNotification(0, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
							new object[] { firstTime, secondTime },
							new Unit[] { Unit.Seconds, Unit.Seconds });
						break;
					}
					case 3117:
					{
						elementId = ExtractElementID(messageTokens[1]);
						userNotifications = engineInput.CreateWarningUserNotification(elementId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
							new object[] { messageTokens[2], messageTokens[3], messageTokens[4], messageTokens[5] },
							new Unit[] { UnitOptions.PressureUnit, UnitOptions.PressureUnit, UnitOptions.VolumeUnit, UnitOptions.VolumeUnit });
						break;
					}
					#endregion

				default:
                    userNotifications = engineInput.CreateWarningUserNotification(activeScenarioId, (MessageKeys)userResultsMessageKey, userResultsMessageKey); //This method should be all that is called for HAMMER messages
					break;
			}

			return userNotifications;
		}
		#endregion

		#region Informational Notifications
		/// <summary>
		/// Contains engine error messages mapped from nondomain to domain.
		/// </summary>
		/// <param name="messageTokens">Token 0 is the message code, additional tokens are substitution parameters</param>
		private IUserNotification[] CreateInformationalNotification(INumericalEngineInput engineInput, string[] messageTokens, int errCode)
		{
			IUserNotification[] userNotifications = null;
			int userResultsMessageKey = errCode + 45000;
			int elementId;
            int activeScenarioId = engineInput.ActiveScenario;

            switch (errCode)
            {
                case 4323: //Hammer_I004323=Transfer function calculation successful.
                    elementId = ExtractElementID(messageTokens[1]);
                    userNotifications = engineInput.CreateInfoUserNotification(elementId, (MessageKeys)userResultsMessageKey, userResultsMessageKey);
                    break;

                #region Elements with Time and Element for Substitution (SingleTime)
                case 4506: //Hammer_I004506=At time $. Pipe $ has higher wave speed than found at pump.
                case 4509: //Hammer_I004509=At time $. Pipe $ has pressure greater than 100 ATM at valve.
                case 4511: //Hammer_I004511=At time $. Pipe $ has cavitated pump.
                case 4512: //Hammer_I004512=At time $. Pipe $ has pressure greater than 100 ATM at a special wall valve.
                case 4515: //Hammer_I004515=At time $. Pipe $ has speed greater than 2000 FPS.
                case 4517: //Hammer_I004517=At time $ there is a time step change to $ mSec.
                case 4518: //Hammer_I004518=At time $, pipe $ has difference between minimum and maximum pressures greater than 1000 ATM.
                case 4521: //Hammer_I004521=At time $, pipe $ has difference between minimum and maximum flow magnitudes greater than 500 CFS.
                case 4522: //Hammer_I004522=At time $, pipe $ has vapor pressure greater than 0 psia.
                case 4530: //Hammer_I004530=At time $, pipe $ has difference between minimum and maximum flow magnitudes greater than 10 CFS.
                case 4531: //Hammer_I004531=At time $, pipe $ has difference between minimum and maximum flow magnitudes greater than size dependent percentage of max flow.
                    elementId = ExtractElementID(messageTokens[1]);
                    userNotifications = engineInput.CreateInfoUserNotification(elementId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
                        new object[] { messageTokens[2] }, new Unit[] { Unit.None });
                    break;


                case 4510: //Hammer_I004510=At time $, accumulator $ has reverse set volume.
                    // We need the volume unit here (hardcoded in the lang file)
                    elementId = ExtractElementID(messageTokens[1]);
                    userNotifications = engineInput.CreateInfoUserNotification(elementId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
                        new object[] { messageTokens[2] }, new Unit[] { m_UnitOptions.VolumeUnit });
                    break;

                    #endregion

				#region Elements with Time and Element for Substitution (Set Surge Arrester)
                case 4508: //Hammer_I004508=At time $, accumulator $ is under set volume.
					elementId = ExtractElementID(messageTokens[1]);
                    userNotifications = engineInput.CreateInfoUserNotification(elementId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
                        new object[] { messageTokens[2], messageTokens[3] },
                        new Unit[] { Unit.Seconds, UnitOptions.VolumeUnit });
					break;
				#endregion

				#region Global Stuff
                case 4516: //Hammer_I004516=Maximum differential pressures will be calculated over all pipes.
					userNotifications = engineInput.CreateInfoUserNotification(activeScenarioId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
						new object[] { messageTokens[1], messageTokens[2] },
						new Unit[] { Unit.None, Unit.None });
					break;
				#endregion

                #region Element List of Timing Pairs, Time
                case 4507: //Hammer_I004507=$ Cracking volume above which surge cracking will occur and below which water tight joint will remain intact.
                case 4565: //Hammer_I004565=$ Accumulator being recharged.
                case 4567: //Hammer_I004567=At time $ Starting vapor volume for check valve analysis is $ ft^3.
                case 4568: //Hammer_I004568=At time $ Final vapor volume for check valve analysis is $ ft^3.
                case 4569: //Hammer_I004569=At time $ Solid $ valve leaking. Leakage = $ ft^3.
                    elementId = ExtractElementID(messageTokens[1]);
                    userNotifications = engineInput.CreateInfoUserNotification(elementId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
                        new object[] { messageTokens[2], messageTokens[3] },
                        new Unit[] { Unit.Seconds, UnitOptions.VolumeUnit });
                    break;
                #endregion

				#region Elements with elements for substitution
				case 2240: //Hammer_W002240=Windowed analysis may have too few pipes.
					elementId = ExtractElementID(messageTokens[1]);
					int elementId2 = ExtractElementID(messageTokens[2]);
					userNotifications = engineInput.CreateInfoUserNotification(elementId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
						new object[] { GetDomainElementLabel(elementId2) }, new Unit[] { Unit.None });
					break;
				#endregion

				#region Singles
				case 4532: //Hammer_I004532=Surge arrester $ has $ which is untypical, perhaps it should be two seconds.
				case 4533: //Hammer_I004533=Surge arrester $ has $ which is untypical, perhaps it should be five microns.
					elementId = ExtractElementID(messageTokens[1]);
					userNotifications = engineInput.CreateInfoUserNotification(elementId, (MessageKeys)userResultsMessageKey, userResultsMessageKey,
						new object[] { messageTokens[3], messageTokens[2] },
						new Unit[] { Unit.None, Unit.None });
					break;
				#endregion

                default:
                    userNotifications = engineInput.CreateInfoUserNotification(activeScenarioId, (MessageKeys)userResultsMessageKey, userResultsMessageKey);
                    break;
			}

            // Assumes every Create call returns at least one notification. Only the first one is
            // exempt from duplicate processing, so repeated information lines are all kept.
            userNotifications[0].ExcludeFromDuplicateProcessing = true;

			return userNotifications;
		}
		#endregion

        #region Misc Utilities

        private string GetDomainElementLabel(int elementID)
        {
			// Labels come from the Hammer element type, while GetSupportElementLabel reads the
			// Water type; the two must not be swapped.
			IField field = DomainDataSet.FieldManager.ModelingElementField("Label", ModelingElementType.Hammer, 0);
            try
            {
                return (string)field.GetValue(elementID);
            }
            catch
            {
                // Any failure in reading the label falls back to text naming the element by its
                // ID, so message building does not stop.
                return TextManager.Current["hch.ElementIDInsteadOfLabel",
                    new string[] { elementID.ToString(CultureInfo.InvariantCulture) }];
            }
        }

        /// <summary>
        /// Gets the label for an element in the support domain (not the element type we are using in hammer domain)
        /// </summary>
        private string GetSupportElementLabel(int elementID)
        {
			IField field = DomainDataSet.FieldManager.ModelingElementField("Label", ModelingElementType.Water, 0);
            try
            {
                return (string)field.GetValue(elementID);
            }
            catch
            {
                return TextManager.Current["hch.ElementIDInsteadOfLabel",
                    new string[] { elementID.ToString(CultureInfo.InvariantCulture) }];
            }
        }

        /// <summary>
        /// If In Index to ID Translation mode, extracts HammerID and converts to Element ID, otherwise just returns an int.parse of the element string.
        /// </summary>
        private int ExtractElementID(string elementStringToken)
        {
            //get rid of the ' around the id
            elementStringToken = elementStringToken.Replace("'", string.Empty);


            // In translation mode the first character is a type digit and the rest is the engine
            // index; for example, "2015" is pipe index 15.
            if (this.IndexToIdManager != null)
            {
                //handle the special numbering of check valve pipes
				int hammerType = int.Parse(elementStringToken.Substring(0, 1), CultureInfo.InvariantCulture);
				// A token containing "CV" is treated as a pipe, and the letters are removed before
				// the index is parsed.
				if (elementStringToken.Contains("CV"))
                {
                    hammerType = 2; // the same as pipe
                    elementStringToken = elementStringToken.Replace("CV", string.Empty);
                }
				int hammerID = int.Parse(elementStringToken.Substring(1), CultureInfo.InvariantCulture);
                switch (hammerType)
                {
                    case 2: //pipe
						return IndexToIdManager.LookupPipeElementId(hammerID);
					case 3: //path
						return IndexToIdManager.LookupPathElementId(hammerID);
                    // Every type digit other than 2 and 3 is looked up as a node.
                    default:  //node
						return IndexToIdManager.LookupNodeElementId(hammerID);
				}
            }
            else
            {
                // Without a translation manager the token must already be the numeric element ID.
                return int.Parse(elementStringToken, CultureInfo.InvariantCulture);
            }
        }
        #endregion

        #endregion

		#region Local Properties
		private IDomainDataSet DomainDataSet
        {
            get { return m_DomainDataSet; }
        }

		private HammerIndexToIDManager IndexToIdManager
		{
			get { return m_HammerIndexToElementIdManager; }
		}

		/// <summary>
		/// Properties allow for conversions between the alternative units and the engine units in messages.
		/// </summary>
		private UnitOptions UnitOptions
		{
			get { return m_UnitOptions; }
		}

		#endregion
    }
}

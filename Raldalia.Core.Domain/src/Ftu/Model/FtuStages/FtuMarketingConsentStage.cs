/*
 * Asks the user during first-time setup whether they want marketing emails. Update shows the offer
 * as an app step, then offers a yes or a no-thanks action. Both answers clear the actions and add
 * the user's reply as a step before calling OnStageComplete. Only the yes path shows a waiting
 * step and sends CrmEmailAllowed = true to the account API.
 */
using System;
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.Api;
using Teltetec.Core.Infrastructure.Api;
using Raldalia.Core.Domain.Ftu.Model.FtuStages;
using Raldalia.Core.Domain.Strings;

namespace Raldalia.Core.Domain.Ftu.Model.FtuStages
{
	public class FtuMarketingConsentStage : BaseFtuStage, IFtuStage
	{
		private IApi _api;

		public FtuMarketingConsentStage(IApi api)
		{
			_api = api;
		}

		public async Task Update()
		{
			await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(Translation.ftu_marketing_subscribe_offer));

			SetActions(new [] {
				FtuAction.PrimaryAsync(Translation.ftu_general_yes, OnAddMarketingConsent),
				FtuAction.Secondary(Translation.ftu_general_nothanks, OnSkip),
			});
		}

		private async Task OnAddMarketingConsent()
		{
			Actions.Clear();
			Steps.Add(FtuProgressStep.CreateUserStep(Translation.ftu_general_yes));
			
			await Steps.DelayedAdd(FtuProgressStep.CreateWaitingAppStep());

			// Because onError is empty, a failed update reported through it still reaches
			// OnStageComplete, so it does not stop the flow.
			await _api.MakeRequest<UpdateUserDetailsApiRequest, bool, RegistrationError>(
				by: req =>
				{
					req.CrmEmailAllowed = true;
				},
				onError: err =>
				{
					// ignore error - this is not important
				});

			OnStageComplete();
		}

		/// <summary>
		/// The skip path makes no API call and adds no waiting step.
		/// </summary>
		private void OnSkip()
		{
			Actions.Clear();
			Steps.Add(FtuProgressStep.CreateUserStep(Translation.ftu_general_nothanks));
			
			OnStageComplete();
		}
	}
}
